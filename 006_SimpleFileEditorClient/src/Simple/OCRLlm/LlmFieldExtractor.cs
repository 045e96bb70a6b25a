// Plain stand-in for the product's LLM field extractor (Simple.OCRLlm): the model is a remote
// service that can't be had here, so no request is made and nothing is extracted or translated.
using System;
using System.Collections.Generic;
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

        public static Task<LlmOutcome> TranslateDocumentAsync(string sourceFile, string language, UserSettings settings, FileBase host, Action<string> log)
        {
            if (log != null) { log("No LLM service is available: " + sourceFile + " not translated"); }
            return Task.FromResult(new LlmOutcome());
        }
    }
}
