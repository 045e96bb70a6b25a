// The product's barcode library (Simple.BarcodeEdit), not in the repo, written from what FileClient
// calls: reading a page's barcodes, matching them to the job's barcode fields and the scan-time
// sidecar. The engines it names (DTK, Atalasoft, ClearImage and their voter) are outside code;
// they all hand the reading on to ZXing.Net.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Atalasoft.Imaging;
using Simple.OCREdit;
using Simple.Settings;
using ZXing;
using ZXing.Common;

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
        private static readonly XmlSerializer ResultSerializer = new XmlSerializer(typeof(List<BarcodeStats>), new XmlRootAttribute("BARCODES"));

        protected BarcodeEditor(string image, UserSettings settings)
        {
            Image = image;
            Settings = settings;
        }

        public UserSettings Settings { get; }
        public string Image { get; set; }
        /// <summary>The symbologies to read, split by "|" or ","; "Unknown or all" (or none) reads every one.</summary>
        public string BarcodeTypes { get; set; }
        public bool EnhancedAnalysis { get; set; }
        public int PageNumber { get; set; } = 1;
        /// <summary>The password a protected PDF is read with.</summary>
        public string PdfPassword { get; set; } = string.Empty;
        public int TBR { get; set; }
        public string Engine { get { return GetType().Name; } }
        /// <summary>The barcodes of the wanted types, each value once, top to bottom.</summary>
        public List<BarcodeStats> BarcodeResults { get; set; } = new List<BarcodeStats>();
        /// <summary>Every barcode found on the page.</summary>
        public List<BarcodeStats> RawResults { get; set; } = new List<BarcodeStats>();

        /// <summary>The scan-time sidecar holding the barcodes found while a page was scanned.</summary>
        public static string SidecarPath(string imageFile)
        {
            return Path.ChangeExtension(imageFile, ".BARCODES");
        }

        /// <summary>Reads the barcodes of page PageNumber (from 1) of Image.</summary>
        public virtual void RecognizeBarcodes()
        {
            RawResults = new List<BarcodeStats>();
            // TryHarder reads every row of the page, not only the middle ones.
            var reader = new BarcodeReader { AutoRotate = true, Options = new DecodingOptions { TryHarder = true, TryInverted = EnhancedAnalysis } };
            Result[] found;
            // A PDF page is drawn by the PDF decoder at the job's PDF resolution, as the file operations read it.
            using (var page = new ImageEdit.FileClient { PdfPassword = PdfPassword }.ReadImage(Image, PageNumber - 1, Settings == null ? 0 : Settings.ConfigFile.Job.Advanced.PdfX))
            using (var bitmap = page.ToBitmap())
            {
                found = reader.DecodeMultiple(bitmap) ?? new Result[0];
            }
            foreach (var r in found)
            {
                var points = r.ResultPoints ?? new ResultPoint[0];
                RawResults.Add(new BarcodeStats
                {
                    Sequence = RawResults.Count,
                    Page = PageNumber,
                    x = points.Length > 0 ? (int)points.Min(p => p.X) : 0,
                    y = points.Length > 0 ? (int)points.Min(p => p.Y) : 0,
                    Value = r.Text,
                    Type = r.BarcodeFormat.ToString()
                });
            }
            var wanted = WantedTypes();
            BarcodeResults = RawResults.Where(b => wanted == null || wanted.Contains(Normal(b.Type)))
                .GroupBy(b => b.Type + "\n" + b.Value).Select(g => g.First())
                .OrderBy(b => b.y).ThenBy(b => b.x).ToList();
            for (var i = 0; i < BarcodeResults.Count; i++) { BarcodeResults[i].Sequence = i; }
        }

        /// <summary>The normal names of the wanted symbologies, or null for every one.</summary>
        private HashSet<string> WantedTypes()
        {
            if (string.IsNullOrWhiteSpace(BarcodeTypes) || BarcodeTypes.IndexOf("Unknown", StringComparison.OrdinalIgnoreCase) >= 0) { return null; }
            return new HashSet<string>(BarcodeTypes.Split('|', ',').Select(Normal).Where(t => t.Length > 0));
        }

        /// <summary>"Code 39", "CODE_39" and "code-39" are one name.</summary>
        private static string Normal(string type)
        {
            return new string(type.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }

        /// <summary>The values of the results, split by "|".</summary>
        public string GetResultString()
        {
            return string.Join("|", BarcodeResults.Select(b => b.Value));
        }

        /// <summary>Writes the results as XML; the scan-time sidecar has this form.</summary>
        public void GetResultXml(string xmlFile)
        {
            using (var stream = File.Create(xmlFile)) { ResultSerializer.Serialize(stream, BarcodeResults); }
        }

        public Dictionary<int, string> MatchAllFields() { return MatchAllFields(BarcodeResults); }

        /// <summary>
        /// Each barcode field in turn (keyed by its number) takes the first barcode not yet taken,
        /// on its page when it names one, that its template (and its dictionary, when loaded)
        /// matches. Without barcode fields every barcode is answered in order, from 1.
        /// </summary>
        public Dictionary<int, string> MatchAllFields(List<BarcodeStats> results)
        {
            var matched = new Dictionary<int, string>();
            var fields = BarcodeFields().ToList();
            if (fields.Count == 0)
            {
                for (var i = 0; i < results.Count; i++) { matched[i + 1] = results[i].Value; }
                return matched;
            }
            var taken = new HashSet<BarcodeStats>();
            foreach (var field in fields)
            {
                foreach (var barcode in results)
                {
                    if (taken.Contains(barcode) || (field.OcrPagenum > 0 && barcode.Page != field.OcrPagenum)) { continue; }
                    var value = MatchField(field, barcode.Value);
                    if (value.Length == 0) { continue; }
                    matched[field.Number] = value;
                    taken.Add(barcode);
                    break;
                }
            }
            return matched;
        }

        /// <summary>The index (from 0) in the field list of the first barcode field the value matches, or -1.</summary>
        public int GetMatchingField(string value)
        {
            if (Settings == null || string.IsNullOrEmpty(value)) { return -1; }
            var list = Settings.ConfigFile.Job.Index.FieldList;
            for (var i = 0; i < list.Count; i++)
            {
                if (IsBarcodeField(list[i]) && MatchField(list[i], value).Length > 0) { return i; }
            }
            return -1;
        }

        /// <summary>Takes the barcodes found when the page was scanned from its sidecar.</summary>
        public bool LoadResults(string imageFile, bool delete)
        {
            var sidecar = SidecarPath(imageFile);
            if (!File.Exists(sidecar)) { return false; }
            using (var stream = File.OpenRead(sidecar)) { BarcodeResults = (List<BarcodeStats>)ResultSerializer.Deserialize(stream); }
            RawResults = new List<BarcodeStats>(BarcodeResults);
            Image = imageFile;
            if (delete) { File.Delete(sidecar); }
            return true;
        }

        private IEnumerable<IndexField> BarcodeFields()
        {
            if (Settings == null) { return Enumerable.Empty<IndexField>(); }
            return Settings.ConfigFile.Job.Index.FieldList.Where(IsBarcodeField);
        }

        private static bool IsBarcodeField(IndexField field)
        {
            return field.FieldEnabled && field.Type == FieldType.Barcode.ToString();
        }

        /// <summary>What the field takes from the value: the template's match, checked against the dictionary; "" for none.</summary>
        private string MatchField(IndexField field, string value)
        {
            if (!string.IsNullOrEmpty(field.Template))
            {
                value = OCRMatch.SearchTemplate(value, field.Template, field.OcrStripFixedFront, field.OcrStripFixedEnd, Settings.ConfigFile.Job.Advanced.UseRegex, field.TemplateSeparator);
            }
            if (value.Length > 0 && field.UseDictionary == true && field.DictMatcher.DictLoaded)
            {
                value = field.DictMatcher.SearchDict(value, Settings.ConfigFile.Job.Ocr.OcrDictSeparator, field.DictError, Settings.ConfigFile.Job.Ocr.OcrFieldLength, true, true);
            }
            return value;
        }
    }

    public class BarcodeDTK : BarcodeEditor { public BarcodeDTK(string image, UserSettings settings) : base(image, settings) { } }

    public class BarcodeAtalasoft : BarcodeEditor { public BarcodeAtalasoft(string image, UserSettings settings) : base(image, settings) { } }

    public class BarcodeClearImage : BarcodeEditor { public BarcodeClearImage(string image, UserSettings settings) : base(image, settings) { } }

    /// <summary>Reads with several engines and keeps what they agree on; here they are one reader.</summary>
    public class BarcodeVoter : BarcodeEditor
    {
        public BarcodeVoter(string image, UserSettings settings) : base(image, settings) { }
        public void EnableEngines(bool first, bool second, bool advanced) { }
    }
}
