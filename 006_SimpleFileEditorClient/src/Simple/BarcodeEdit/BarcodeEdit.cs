// Stands in for the product's barcode library (Simple.BarcodeEdit), not in the repo: the barcode
// editor and its engines. Reading and matching barcodes belongs to a later issue.
using System;
using System.Collections.Generic;
using System.IO;
using Simple.Settings;

namespace Simple.BarcodeEdit
{
    /// <summary>One barcode found on a page.</summary>
    public class BarcodeStats
    {
        public int Sequence { get; set; }
        public int Page { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }

    public abstract class BarcodeEditor
    {
        protected BarcodeEditor(string image, UserSettings settings)
        {
            Image = image;
            Settings = settings;
        }

        public UserSettings Settings { get; }
        public string Image { get; set; }
        public string BarcodeTypes { get; set; }
        public bool EnhancedAnalysis { get; set; }
        public int PageNumber { get; set; } = 1;
        public int TBR { get; set; }
        public string Engine { get { return GetType().Name; } }
        public List<BarcodeStats> BarcodeResults { get; set; } = new List<BarcodeStats>();
        public List<BarcodeStats> RawResults { get; set; } = new List<BarcodeStats>();

        /// <summary>The scan-time sidecar holding the barcodes found while a page was scanned.</summary>
        public static string SidecarPath(string imageFile)
        {
            return Path.ChangeExtension(imageFile, ".barcodes.xml");
        }

        public virtual void RecognizeBarcodes() { throw new NotImplementedException("Reading barcodes: a later issue."); }
        public string GetResultString() { throw new NotImplementedException("Barcode results: a later issue."); }
        public void GetResultXml(string xmlFile) { throw new NotImplementedException("Barcode results: a later issue."); }
        public Dictionary<int, string> MatchAllFields() { return MatchAllFields(BarcodeResults); }
        public Dictionary<int, string> MatchAllFields(List<BarcodeStats> results) { throw new NotImplementedException("Barcode field matching: a later issue."); }
        public int GetMatchingField(string value) { throw new NotImplementedException("Barcode field matching: a later issue."); }
        public bool LoadResults(string imageFile, bool delete) { throw new NotImplementedException("Barcode sidecars: a later issue."); }
    }

    public class BarcodeDTK : BarcodeEditor { public BarcodeDTK(string image, UserSettings settings) : base(image, settings) { } }

    public class BarcodeAtalasoft : BarcodeEditor { public BarcodeAtalasoft(string image, UserSettings settings) : base(image, settings) { } }

    public class BarcodeClearImage : BarcodeEditor { public BarcodeClearImage(string image, UserSettings settings) : base(image, settings) { } }

    public class BarcodeVoter : BarcodeEditor
    {
        public BarcodeVoter(string image, UserSettings settings) : base(image, settings) { }
        public void EnableEngines(bool first, bool second, bool advanced) { }
    }
}
