// Plain stand-in for the product's LLM field extractor (Simple.OCRLlm): the model is a remote
// service that can't be had here, so no fields are extracted. A document is translated without it:
// its lines and their bounds come from the OCR engine stand-in (Debian's tesseract), each line's
// translation from Debian's Apertium machine translator (the pair of the OCR and target languages).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Simple.FileFunctions;
using Simple.Settings;

namespace Simple.OCRLlm
{
    public class LlmOutcome
    {
        public string PageText { get; set; } = string.Empty;
        public string TableCsv { get; set; } = string.Empty;
        public string GeometryJson { get; set; } = string.Empty;
        public bool SourceIsRightToLeft { get; set; }
        public int PromptTokens { get; set; }
        public int CompletionTokens { get; set; }
        public List<KeyValuePair<string, string>> Fields { get; set; } = new List<KeyValuePair<string, string>>();
    }

    public static class LlmFieldExtractor
    {
        private static readonly Dictionary<string, string> _promptCache = new Dictionary<string, string>();

        public static void ClearPromptCache()
        {
            lock (_promptCache) { _promptCache.Clear(); }
        }

        public static Task<LlmOutcome> ExtractAsync(string sourceFile, string language, UserSettings settings, FileBase host, Action<string> log, List<string> fieldNames)
        {
            if (log != null) { log("No LLM service is available: no fields extracted from " + sourceFile); }
            return Task.FromResult(new LlmOutcome());
        }

        /// <summary>
        /// The geometry JSON of TranslatedPdfWriter for the document: each page's lines, as the OCR engine reads them
        /// in language, with their bounds in the page's pixels and their translation to the job's LLM_TRANSLATE_TO.
        /// No geometry (and a log line saying why) when Apertium has no such language pair installed.
        /// </summary>
        public static Task<LlmOutcome> TranslateDocumentAsync(string sourceFile, string language, UserSettings settings, FileBase host, Action<string> log)
        {
            return Task.Run(() =>
            {
                var source = (language ?? string.Empty).Split(',', ';', '+')[0]; // the first of several OCR languages
                var from = Culture(source);
                var outcome = new LlmOutcome { SourceIsRightToLeft = (from ?? CultureInfo.InvariantCulture).TextInfo.IsRightToLeft };
                var pair = Code(source) + "-" + Code(settings.ConfigFile.Job.Ocr.LlmTranslateTo);
                if (!Apertium("-l", string.Empty).Split('\n').Any(mode => mode.Trim() == pair))
                {
                    if (log != null) { log("No Apertium translator " + pair + " is installed: " + sourceFile + " not translated"); }
                    return outcome;
                }
                var fc = host as ImageEdit.FileClient ?? new ImageEdit.FileClient();
                var pages = new List<object>();
                var count = fc.GetPageCount(sourceFile);
                for (int frame = 0; frame < count; frame++)
                {
                    using (var image = fc.ReadImage(sourceFile, frame))
                    using (var engine = new Atalasoft.Ocr.Abbyy.AbbyyEngine { RecognitionCulture = from ?? new CultureInfo("en") })
                    {
                        var lines = engine.Recognize(image).Regions.SelectMany(r => r.Lines).Where(l => l.Words.Count > 0).ToList();
                        if (lines.Count == 0) { continue; }
                        // a blank line between the lines keeps Apertium from moving words from one line to the next
                        var texts = Apertium("-u " + pair, string.Join("\n\n", lines.Select(l => l.Text))).Split(new[] { "\n\n" }, StringSplitOptions.None);
                        pages.Add(new
                        {
                            page = frame + 1, width = image.Width, height = image.Height,
                            // the words' bounds hold their ink tightly: a tenth of the line's height more covers it all
                            lines = lines.Select((l, i) => new { box = Grown(l.Words.Select(w => w.Bounds).Aggregate(Rectangle.Union)), text = i < texts.Length ? texts[i].Trim() : string.Empty })
                                .Select(l => new { x = l.box.X, y = l.box.Y, width = l.box.Width, height = l.box.Height, l.text }).ToList()
                        });
                    }
                }
                if (pages.Count > 0) { outcome.GeometryJson = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new { pages }); }
                return outcome;
            });
        }

        private static Rectangle Grown(Rectangle box)
        {
            box.Inflate(box.Height / 10, box.Height / 10);
            return box;
        }

        /// <summary>The language named (English, Spanish) or given by its code (en, spa); null when none is.</summary>
        private static CultureInfo Culture(string language)
        {
            var name = (language ?? string.Empty).Trim();
            return CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.Name.Length > 0 && (string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.ThreeLetterISOLanguageName, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Apertium's three-letter code of the language (eng, spa); the name as given when it is no known language.</summary>
        private static string Code(string language)
        {
            var culture = Culture(language);
            return culture != null ? culture.ThreeLetterISOLanguageName : (language ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>What apertium writes for the arguments and the text given on its input.</summary>
        private static string Apertium(string args, string input)
        {
            var psi = new ProcessStartInfo("apertium", args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEndAsync();
                var bytes = new UTF8Encoding(false).GetBytes(input);
                p.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                p.StandardInput.Close();
                p.WaitForExit();
                if (p.ExitCode != 0) { throw new InvalidOperationException("apertium " + args + ": " + error.Result.Trim()); }
                return output.Result;
            }
        }
    }
}
