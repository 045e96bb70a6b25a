// Stands in for the product's export library (Simple.Export), not in the repo: XSLT export jobs
// and reports. Running them belongs to a later issue.
using System;
using System.Collections.Generic;

namespace Simple.Export
{
    public class ExportSettings
    {
        public string IndexFile { get; set; } = string.Empty;
        public string ImageFolder { get; set; } = string.Empty;
        public string OutputFile { get; set; } = string.Empty;
        public string Delimiter { get; set; } = ",";
        public string XsltFile { get; set; } = string.Empty;
        public string FieldNames { get; set; } = string.Empty;
        public string FieldTypes { get; set; } = string.Empty;
        public bool mAppendAutomatically;
        public bool mDuplicatesOverwrite;
        public bool mDuplicatesSaveBoth;
        public bool mRemoveProcessedIndexFiles;
        public bool mSourceFilesLeave;
        public bool mSilentMode;
    }

    public class SimpleExport
    {
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        public ExportSettings Settings { get; } = new ExportSettings();
        public string JobFile { get; set; }
        public bool IsJobFileParsed { get; private set; }
        public void SetVariable(string name, string value) { _variables[name] = value; }
        public void RunJob() { throw new NotImplementedException("Export jobs: a later issue."); }
    }

    public class SimpleReport
    {
        public string XsltPath { get; set; }
        public string IndexPath { get; set; }
        public string ImagePath { get; set; }
        public string Delimiter { get; set; }
        public int EncodingInt { get; set; }
        public bool ShowReport { get; set; }
        public string ReportPath { get; set; }
        public void ReportBuild() { throw new NotImplementedException("Export reports: a later issue."); }
    }
}
