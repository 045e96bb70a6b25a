// Stands in for the ABBYY FineReader engine as Atalasoft reaches it (namespace Atalasoft.Ocr.Abbyy): the loader
// that finds the engine installed beside the program (Bin64/FREngine.dll, see stubs/ABBYY), the engine with its
// profiles and languages, and the text regions of zone (form field) reading. Recognition is done by tesseract.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Atalasoft.Imaging;

namespace Atalasoft.Ocr.Abbyy
{
    public class AbbyyLoader
    {
        /// <summary>Finds the engine under the given program folder (Bin64/FREngine.dll) and checks that it runs.</summary>
        public AbbyyLoader(string path)
        {
            Path64 = System.IO.Path.Combine(path ?? string.Empty, "Bin64");
            Loaded = File.Exists(System.IO.Path.Combine(Path64, "FREngine.dll")) && FREngine.Tesseract.Available();
        }

        public string Path64 { get; private set; }
        public bool Loaded { get; private set; }
    }

    public enum PredefinedProfile
    {
        DocumentArchiving_Accuracy,
        DocumentArchiving_Speed,
        DocumentConversion,
        ExtraReading,
        ExtraSpeed,
        FastMRC,
        MRC,
        FormRecognitionArea
    }

    public enum AbbyyTextBorder { Line, Cell, Comb, Dash, Box, WordGap, Underline }

    public abstract class AbbyyTextRegion
    {
        protected AbbyyTextRegion(Rectangle bounds) { Bounds = bounds; }

        public Rectangle Bounds { get; set; }

        /// <summary>The characters the region may hold; empty means any.</summary>
        public string ExpectedSymbolSet { get; set; } = string.Empty;
    }

    /// <summary>A region of printed text.</summary>
    public class AbbyyOcrTextRegion : AbbyyTextRegion
    {
        public AbbyyOcrTextRegion(Rectangle bounds) : base(bounds) { }
    }

    /// <summary>A region of hand printed text, in cells, combs or on a line.</summary>
    public class AbbyyIcrTextRegion : AbbyyTextRegion
    {
        public AbbyyIcrTextRegion(Rectangle bounds) : base(bounds) { }

        public AbbyyTextBorder TextBorder { get; set; } = AbbyyTextBorder.Line;
        public int CellCount { get; set; }
    }

    public class AbbyyEngine : OcrEngine
    {
        public PredefinedProfile PredefinedProfile { get; set; } = PredefinedProfile.DocumentArchiving_Accuracy;
        public bool RetainLayout { get; set; } = true;
        public bool ParallelProcessing { get; set; }
        public bool RecognizeBarcodes { get; set; }

        /// <summary>All the languages to read with; when empty, RecognitionCulture alone.</summary>
        public List<CultureInfo> RecognitionCulturesList { get; set; } = new List<CultureInfo>();

        protected override string LanguageCodes()
        {
            if (RecognitionCulturesList == null || RecognitionCulturesList.Count == 0) return base.LanguageCodes();
            var codes = new List<string>();
            foreach (CultureInfo c in RecognitionCulturesList)
                if (!codes.Contains(c.ThreeLetterISOLanguageName)) codes.Add(c.ThreeLetterISOLanguageName);
            return string.Join("+", codes);
        }

        /// <summary>Reads only the given regions: one region with one line of text each, in the order given.</summary>
        public OcrPage Recognize(AtalaImage image, List<AbbyyTextRegion> regions)
        {
            AtalaImage prepared = Prepare(image);
            try
            {
                var areas = new List<OcrArea>();
                foreach (AbbyyTextRegion r in regions) areas.Add(new OcrArea { Bounds = r.Bounds, Characters = r.ExpectedSymbolSet });
                return RecognizePrepared(prepared, areas);
            }
            finally { if (!ReferenceEquals(prepared, image)) prepared.Dispose(); }
        }
    }
}
