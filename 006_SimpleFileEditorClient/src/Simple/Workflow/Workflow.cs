// Stands in for the product's scripting-procedure library (Simple.Workflow), not in the repo.
// Running procedures belongs to a later issue: RunJob and the editor windows throw until then.
using System;
using System.Collections.Generic;

namespace Simple.Workflow
{
    public class WorkflowHostOptions
    {
        public bool Interactive { get; set; }
        public Func<bool> VerifyLicense { get; set; }
        public Func<bool> VerifyQuickBooksFeature { get; set; }
        public Func<string, string, string> EditCaptureJob { get; set; }
        public string HostName { get; set; }
        public string EventLogSource { get; set; }
    }

    public static class WorkflowRuntime
    {
        public static WorkflowHostOptions Options { get; private set; }

        public static void Initialize(WorkflowHostOptions options)
        {
            if (Options == null) { Options = options; }
        }
    }
}

namespace Simple.Workflow.Engine
{
    public class WorkflowResult
    {
        public bool Succeeded { get; set; }
        public Exception Error { get; set; }
    }

    /// <summary>A named table of string rows handed to a procedure.</summary>
    public class HostDataTable
    {
        public string Name { get; set; }
        public List<string> Columns { get; } = new List<string>();
        public List<List<string>> Rows { get; } = new List<List<string>>();

        public void AddRow(IEnumerable<string> row)
        {
            Rows.Add(new List<string>(row));
        }
    }

    public static class WorkflowHost
    {
        public static WorkflowResult RunJob(string jobPath, Dictionary<string, string> parameters, object owner, List<HostDataTable> tables)
        {
            throw new NotImplementedException("Running procedures: a later issue.");
        }

        public static void ShowProcedureList(object owner, bool modal)
        {
            throw new NotImplementedException("Procedure list window: a later issue.");
        }

        public static bool ShowProcedureEditor(string jobPath, object owner)
        {
            throw new NotImplementedException("Procedure editor window: a later issue.");
        }
    }
}
