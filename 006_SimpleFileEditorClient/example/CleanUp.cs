using System;
using System.IO;
using System.Linq;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// The host's page clean-up, connection strings for its log, and the calls behind feature licences, on a loaded job:
    ///
    ///   JOB cleanup FILE [despeckle] [deskew] [border] [holepunch]   ProcessFile with the clean-up steps named (all when none)
    ///   JOB redact CONNECTIONSTRING               RedactConnectionString
    ///   JOB translate FILE                        TranslateDocument (LLM_TRANSLATE_TO of the job), then LastTranslationMessage
    ///   JOB procedures | editprocedure [SQB]      WorkflowShowProcedures, WorkflowEditProcedure (behind the scripting licence)
    /// </summary>
    internal static class CleanUp
    {
        public static int Run(FileClient client, string[] args)
        {
            var rest = args.Skip(2).ToArray();
            switch (args[1])
            {
                case "cleanup":
                    var all = rest.Length < 2;
                    Func<string, bool> step = name => all || rest.Contains(name);
                    var file = Path.GetFullPath(rest[0]);
                    try { client.ProcessFile(file, step("despeckle"), step("deskew"), 0, step("border"), step("holepunch"), false, false, false, false, 0); }
                    catch (Exception ex) { Console.WriteLine("ProcessFile: " + ex.Message); return 1; }
                    Console.WriteLine("ProcessFile: " + file + " cleaned up (" + (all ? "despeckle deskew border holepunch" : string.Join(" ", rest.Skip(1))) + ")");
                    return 0;
                case "redact":
                    Console.WriteLine("RedactConnectionString: " + client.RedactConnectionString(rest[0]));
                    return 0;
                case "translate":
                    var translated = client.TranslateDocument(Path.GetFullPath(rest[0]));
                    Console.WriteLine("TranslateDocument: " + (translated.Length == 0 ? "(nothing)" : translated) + "; LastTranslationMessage: " + client.LastTranslationMessage);
                    return translated.Length == 0 ? 1 : 0;
                case "procedures":
                    client.WorkflowInitialize(false);
                    client.WorkflowShowProcedures();
                    Console.WriteLine("WorkflowShowProcedures returned");
                    return 0;
                case "editprocedure":
                    client.WorkflowInitialize(false);
                    Console.WriteLine("WorkflowEditProcedure: " + client.WorkflowEditProcedure(rest.Length > 0 ? Path.GetFullPath(rest[0]) : string.Empty));
                    return 0;
                default:
                    Console.WriteLine("unknown operation: " + string.Join(" ", args));
                    return 2;
            }
        }
    }
}
