// Stands in for the product's scripting-procedure library (Simple.Workflow), not in the repo:
// procedures (.sqb) in their plainest form, run behind the host's licence checks, and the windows
// that list (with edit and run) and edit them, behind the scripting licence too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Simple.FileFunctions;

namespace Simple.Workflow
{
    /// <summary>
    /// Options the host gives the workflow layer: whether a user is present to see message boxes,
    /// the licence callbacks checked before a procedure runs or a window opens, and the host name
    /// used for the procedure folder and message titles.
    /// </summary>
    public class WorkflowHostOptions
    {
        public bool Interactive { get; set; }
        /// <summary>
        /// A null callback counts as unlicensed: both RunJob and Licensed refuse when it is null.
        /// </summary>
        public Func<bool> VerifyLicense { get; set; }
        /// <summary>
        /// RunJob consults this only when the loaded procedure has a step whose action starts with
        /// the invoice prefix; when it is null, such a procedure is refused.
        /// </summary>
        public Func<bool> VerifyQuickBooksFeature { get; set; }
        public Func<string, string, string> EditCaptureJob { get; set; }
        public string HostName { get; set; }
        public string EventLogSource { get; set; }
    }

    /// <summary>
    /// Holds the host's options for the whole process.
    /// </summary>
    public static class WorkflowRuntime
    {
        public static WorkflowHostOptions Options { get; private set; }

        public static void Initialize(WorkflowHostOptions options)
        {
            // The first call wins and later calls are ignored. Until Initialize runs, readers fall
            // back to a fresh options object, which has no licence callback and so refuses
            // everything.
            if (Options == null) { Options = options; }
        }
    }
}

namespace Simple.Workflow.Engine
{
    /// <summary>
    /// Succeeded is false both when a licence check refuses the run and when a step throws; Error
    /// holds the refusal or the exception.
    /// </summary>
    public class WorkflowResult
    {
        public bool Succeeded { get; set; }
        public Exception Error { get; set; }
    }

    /// <summary>A named table of string rows handed to a procedure.</summary>
    public class HostDataTable
    {
        /// <summary>
        /// Table matches this name case-insensitively, but the invoice step looks up LineItems by
        /// exact name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The column headers; Cell looks up a column's index here.
        /// </summary>
        public List<string> Columns { get; } = new List<string>();
        public List<List<string>> Rows { get; } = new List<List<string>>();

        /// <summary>
        /// The row is copied into a new list, so later changes to the caller's sequence don't reach
        /// the table. Its length isn't checked against Columns; Cell reads missing trailing cells
        /// as empty.
        /// </summary>
        public void AddRow(IEnumerable<string> row)
        {
            Rows.Add(new List<string>(row));
        }
    }

    public static class WorkflowHost
    {
        /// <summary>
        /// RunJob and Licensed share this text, so both refusals read the same.
        /// </summary>
        private const string NotLicensed = "Scripting procedures are not included in this license.";

        /// <summary>
        /// Runs a procedure once the host's licence checks pass: the scripting licence, and the
        /// QuickBooks feature for a procedure with a QuickBooks step.
        /// </summary>
        public static WorkflowResult RunJob(string jobPath, Dictionary<string, string> parameters, object owner, List<HostDataTable> tables)
        {
            // Without Initialize, this default has no VerifyLicense, so the check below refuses
            // the run.
            var options = WorkflowRuntime.Options ?? new WorkflowHostOptions();
            if (options.VerifyLicense == null || !options.VerifyLicense())
            {
                return new WorkflowResult { Error = new InvalidOperationException(NotLicensed) };
            }
            // The file is parsed only after the licence check passes. A missing or malformed file
            // throws from XmlDocument.Load here instead of coming back as a WorkflowResult.
            var procedure = Procedure.Load(jobPath);
            if (procedure.UsesQuickBooks && (options.VerifyQuickBooksFeature == null || !options.VerifyQuickBooksFeature()))
            {
                return new WorkflowResult { Error = new InvalidOperationException("QuickBooks export is not included in this license.") };
            }
            // Parameters and tables may be null; Run treats null as none.
            return procedure.Run(parameters, tables);
        }

        /// <summary>Where the procedure list looks for procedures and the editor saves new ones.</summary>
        public static string ProcedureFolder
        {
            // A per-host folder under the writable app-data path. It is computed on every read, so
            // it follows the HostName of the options in place at that moment, or a fixed name when
            // none is set.
            get { return Folders.GetWritableAppDataPath(Path.Combine((WorkflowRuntime.Options ?? new WorkflowHostOptions()).HostName ?? "JalnoNix", "Procedures")); }
        }

        /// <summary>The scripting licence, as RunJob meets it: a refusal is told to an interactive user and logged.</summary>
        private static bool Licensed()
        {
            var options = WorkflowRuntime.Options ?? new WorkflowHostOptions();
            // Unlike RunJob, this refusal is also reported: it is logged as a warning and, for an
            // interactive host, shown in a message box titled with the host name.
            if (options.VerifyLicense != null && options.VerifyLicense()) { return true; }
            Diag.Warn(NotLicensed);
            if (options.Interactive) { MessageBox.Show(NotLicensed, options.HostName); }
            return false;
        }

        public static void ShowProcedureList(object owner, bool modal)
        {
            // The licence is checked before the window is built, so an unlicensed host sees no
            // list.
            if (!Licensed()) { return; }
            var window = new ProcedureListWindow(ProcedureFolder);
            // A modal window is disposed when ShowDialog returns. An owner that isn't an
            // IWin32Window becomes null, so the window opens without an owner.
            if (modal) { using (window) { window.ShowDialog(owner as IWin32Window); } }
            else { window.Show(owner as IWin32Window); }
        }

        /// <summary>Edits the procedure (a new one when jobPath is empty); true when it was saved.</summary>
        public static bool ShowProcedureEditor(string jobPath, object owner)
        {
            if (!Licensed()) { return false; }
            // No folder is passed, so a new procedure is saved in ProcedureFolder.
            using (var editor = new ProcedureEditorWindow(jobPath)) { return editor.ShowDialog(owner as IWin32Window) == DialogResult.OK; }
        }
    }

    /// <summary>The procedures of a folder, with New, Edit and Run.</summary>
    public class ProcedureListWindow : Form
    {
        /// <summary>
        /// The items are file names without the extension; Procedures and Selected read them back
        /// as strings.
        /// </summary>
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill };

        public ProcedureListWindow(string folder)
        {
            Folder = folder;
            Text = "Scripting Procedures";
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            // An empty name tells Edit to open the editor on a new procedure.
            AddButton(buttons, "New", () => Edit(string.Empty));
            AddButton(buttons, "Edit", () => { if (Selected != null) { Edit(Selected); } });
            // Whatever Run returns is shown: success, a licence refusal or an exception's message.
            AddButton(buttons, "Run", () => { if (Selected != null) { MessageBox.Show(this, Run(Selected), Text); } });
            AddButton(buttons, "Close", Close);
            _list.DoubleClick += (s, e) => { if (Selected != null) { Edit(Selected); } };
            Controls.Add(_list);
            Controls.Add(buttons);
            // The list is filled once here, and again only after the editor saves.
            Fill();
        }

        public string Folder { get; }

        /// <summary>The procedures listed, by file name without .sqb.</summary>
        public List<string> Procedures
        {
            // Each item is cast to string; Fill adds only strings.
            get { var names = new List<string>(); foreach (var item in _list.Items) { names.Add((string)item); } return names; }
        }

        public string Selected
        {
            get { return _list.SelectedItem as string; }
            set { _list.SelectedItem = value; }
        }

        public void Fill()
        {
            _list.Items.Clear();
            // A folder that doesn't exist yet leaves the list empty; the window still opens.
            if (!Directory.Exists(Folder)) { return; }
            var files = Directory.GetFiles(Folder, "*.sqb");
            // Directory.GetFiles gives no set order, so the names are sorted case-insensitively:
            // "beta" lists between "Alpha" and "Gamma".
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (var file in files) { _list.Items.Add(Path.GetFileNameWithoutExtension(file)); }
        }

        /// <summary>Runs the procedure with its own parameters; what the run came to.</summary>
        public string Run(string name)
        {
            // No parameters and no tables are passed. The procedure runs on the defaults in its
            // PARAMETER elements, and a WriteTable or invoice step fails with the "no table"
            // error, whose message is then shown.
            var result = WorkflowHost.RunJob(Path.Combine(Folder, name + ".sqb"), null, this, null);
            return result.Succeeded ? "The procedure ran." : result.Error == null ? "The procedure did not complete." : result.Error.Message;
        }

        private void Edit(string name)
        {
            // Passing this list's folder makes a new procedure save beside the ones listed.
            using (var editor = new ProcedureEditorWindow(name.Length == 0 ? string.Empty : Path.Combine(Folder, name + ".sqb"), Folder))
            {
                // After a save the list is refilled and the saved procedure selected by file name;
                // for a new procedure Save has just set JobPath.
                if (editor.ShowDialog(this) == DialogResult.OK) { Fill(); Selected = Path.GetFileNameWithoutExtension(editor.JobPath); }
            }
        }

        /// <summary>
        /// Both windows use this: each button runs its action on Click and sizes itself to its
        /// text.
        /// </summary>
        internal static void AddButton(FlowLayoutPanel panel, string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            panel.Controls.Add(button);
        }
    }

    /// <summary>A procedure's parameters (name, default value) and steps (an action and its settings), saved as its .sqb.</summary>
    public class ProcedureEditorWindow : Form
    {
        /// <summary>
        /// The default step columns. "action" is the one Save requires on every step; attribute
        /// names found in a loaded file get columns of their own.
        /// </summary>
        private static readonly string[] StepSettings = { "action", "table", "file", "delimiter", "customer", "date", "number" };
        private readonly TextBox _name = new TextBox { Dock = DockStyle.Top };
        /// <summary>
        /// Used only for a new procedure; an existing one is rewritten at its own path.
        /// </summary>
        private readonly string _folder;

        public ProcedureEditorWindow(string jobPath, string folder = null)
        {
            // An empty path means a new procedure: the name box stays editable and Save builds the
            // path from it.
            JobPath = jobPath ?? string.Empty;
            _folder = folder ?? WorkflowHost.ProcedureFolder;
            Text = File.Exists(JobPath) ? Path.GetFileNameWithoutExtension(JobPath) : "New procedure";
            Size = new System.Drawing.Size(720, 480);
            Parameters.Columns.Add("name", "Parameter");
            Parameters.Columns.Add("value", "Value");
            foreach (var setting in StepSettings) { Steps.Columns.Add(setting, setting); }
            // A given path fixes the name, so the procedure can't be renamed here.
            if (JobPath.Length > 0) { _name.Text = Path.GetFileNameWithoutExtension(JobPath); _name.ReadOnly = true; }
            // A path with no file yet is a new procedure that will be saved there.
            if (File.Exists(JobPath))
            {
                var xml = new XmlDocument();
                xml.Load(JobPath);
                // Each PARAMETER becomes a row of its name attribute and its text.
                foreach (XmlElement p in xml.SelectNodes("/PROCEDURE/PARAMETER")) { Parameters.Rows.Add(p.GetAttribute("name"), p.InnerText); }
                foreach (XmlElement step in xml.SelectNodes("/PROCEDURE/STEP"))
                {
                    // Columns are added before the row, so every attribute of the step has a cell.
                    // A step with a "sheet" attribute gains a "sheet" column, and Save writes it
                    // back, since Save writes every column.
                    foreach (XmlAttribute a in step.Attributes) { if (!Steps.Columns.Contains(a.Name)) { Steps.Columns.Add(a.Name, a.Name); } }
                    // Rows.Add() returns the new row's index.
                    var row = Steps.Rows[Steps.Rows.Add()];
                    foreach (XmlAttribute a in step.Attributes) { row.Cells[a.Name].Value = a.Value; }
                }
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            ProcedureListWindow.AddButton(buttons, "Save", () =>
            {
                var problem = Save();
                // The dialog closes with OK only when Save reports no problem; otherwise it stays
                // open and shows the message.
                if (problem.Length == 0) { DialogResult = DialogResult.OK; } else { MessageBox.Show(this, problem, Text); }
            });
            ProcedureListWindow.AddButton(buttons, "Cancel", () => { DialogResult = DialogResult.Cancel; });
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            Parameters.Dock = DockStyle.Fill;
            Steps.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(Parameters);
            split.Panel2.Controls.Add(Steps);
            // The Fill control is added before the Top and Bottom ones. WinForms docks the
            // last-added controls first, so the grids get only the space the name box and buttons
            // leave.
            Controls.Add(split);
            Controls.Add(_name);
            Controls.Add(buttons);
        }

        /// <summary>The procedure's file: the one opened, or the one a new procedure was saved as.</summary>
        public string JobPath { get; private set; }

        /// <summary>
        /// Public so a caller can read or fill the grids; Save reads them.
        /// </summary>
        public DataGridView Parameters { get; } = new DataGridView();
        public DataGridView Steps { get; } = new DataGridView();

        /// <summary>Writes the procedure: an empty string, or why not (a new one without a name, a step without an action).</summary>
        public string Save()
        {
            // Read only when JobPath is empty.
            var name = _name.Text.Trim(); // a new procedure's name in the procedure folder
            string problem = null;
            // A problem doesn't stop the XML being built. The first problem found is the one
            // returned, and nothing is written while there is one.
            if (JobPath.Length == 0 && (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)) { problem = "Give the procedure a name that can be a file name."; }
            var xml = new XmlDocument();
            var root = xml.AppendChild(xml.CreateElement("PROCEDURE"));
            foreach (DataGridViewRow row in Parameters.Rows)
            {
                // The grid's blank editing row and any parameter with a blank name are skipped
                // without a message.
                if (row.IsNewRow || string.IsNullOrWhiteSpace(Convert.ToString(row.Cells[0].Value))) { continue; }
                var p = (XmlElement)root.AppendChild(xml.CreateElement("PARAMETER"));
                p.SetAttribute("name", Convert.ToString(row.Cells[0].Value).Trim());
                p.InnerText = Convert.ToString(row.Cells[1].Value);
            }
            foreach (DataGridViewRow row in Steps.Rows)
            {
                if (row.IsNewRow) { continue; }
                var step = (XmlElement)root.AppendChild(xml.CreateElement("STEP"));
                foreach (DataGridViewColumn column in Steps.Columns)
                {
                    // An empty cell gives no attribute, so a step with only a "file" value has no
                    // action attribute and fails the check below.
                    var value = Convert.ToString(row.Cells[column.Index].Value);
                    if (!string.IsNullOrEmpty(value)) { step.SetAttribute(column.Name, value); }
                }
                // The ?? keeps an earlier name problem in front, and reports this problem only
                // once however many steps lack an action.
                if (step.GetAttribute("action").Length == 0) { problem = problem ?? "Every step needs an action."; }
            }
            if (problem != null) { return problem; }
            // A new procedure's folder is created on first save, and JobPath then points at the
            // file, so later saves rewrite it.
            if (JobPath.Length == 0) { Directory.CreateDirectory(_folder); JobPath = Path.Combine(_folder, name + ".sqb"); }
            xml.Save(JobPath);
            return string.Empty;
        }
    }

    /// <summary>
    /// A procedure file (.sqb): parameters with defaults and steps run in order, %Name% in a
    /// step's attributes standing for a parameter's value.
    ///   &lt;PROCEDURE&gt;
    ///     &lt;PARAMETER name="Out"&gt;C:/Export&lt;/PARAMETER&gt;
    ///     &lt;STEP action="WriteTable" table="Documents" file="%Out%/documents.csv" delimiter=","/&gt;
    ///     &lt;STEP action="QuickBooksInvoices" file="%Out%/invoices.iif" customer="Customer" date="Date" number="Invoice"/&gt;
    ///   &lt;/PROCEDURE&gt;
    /// QuickBooksInvoices writes each Documents row as an invoice of a QuickBooks import (.iif), its
    /// LineItems rows (Item, Description, Quantity, Rate, Amount) as the invoice's lines.
    /// </summary>
    public class Procedure
    {
        /// <summary>
        /// Load fills this once; Run and UsesQuickBooks only read it.
        /// </summary>
        private readonly XmlDocument _xml = new XmlDocument();

        public static Procedure Load(string path)
        {
            var procedure = new Procedure();
            procedure._xml.Load(path);
            return procedure;
        }

        public bool UsesQuickBooks
        {
            // Any step whose action begins with the prefix in the XPath counts; starts-with
            // compares case-sensitively.
            get { return _xml.SelectSingleNode("/PROCEDURE/STEP[starts-with(@action, 'QuickBooks')]") != null; }
        }

        public WorkflowResult Run(Dictionary<string, string> parameters, List<HostDataTable> tables)
        {
            // The whole run sits in the try, so any exception, a failed file write included, comes
            // back as Error instead of being thrown.
            try
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Defaults go in first, then the caller's parameters replace them by
                // case-insensitive name: a default Out=C:/Export and a caller's out=D:/x give
                // D:/x.
                foreach (XmlElement p in _xml.SelectNodes("/PROCEDURE/PARAMETER")) { values[p.GetAttribute("name")] = p.InnerText; }
                if (parameters != null) { foreach (var p in parameters) { values[p.Key] = p.Value; } }
                // Null tables become an empty list, so Table reports the missing table by name.
                tables = tables ?? new List<HostDataTable>();
                foreach (XmlElement step in _xml.SelectNodes("/PROCEDURE/STEP"))
                {
                    // Built for each step so it reads that step's attributes. Each %Name% is
                    // replaced by the parameter's value and an unknown one is kept:
                    // "%Out%/documents.csv" with Out=C:/Export gives "C:/Export/documents.csv",
                    // and "%Nope%/a" stays as written.
                    Func<string, string> arg = name => Regex.Replace(step.GetAttribute(name), "%([^%]+)%", m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : m.Value);
                    switch (step.GetAttribute("action"))
                    {
                        case "WriteTable":
                            // An empty delimiter falls back to a comma.
                            WriteTable(Table(tables, arg("table")), arg("file"), arg("delimiter").Length > 0 ? arg("delimiter") : ",");
                            break;
                        case "QuickBooksInvoices":
                            // This step ignores any table attribute: it requires the table named
                            // Documents and also uses the one named exactly LineItems, which may
                            // be absent.
                            WriteInvoices(Table(tables, "Documents"), tables.Find(t => t.Name == "LineItems"), arg("file"), arg("customer"), arg("date"), arg("number"));
                            break;
                        default:
                            // An unknown action stops the run at that step; files written by
                            // earlier steps stay.
                            throw new NotSupportedException("Unknown procedure step: " + step.GetAttribute("action"));
                    }
                }
                return new WorkflowResult { Succeeded = true };
            }
            catch (Exception ex) { return new WorkflowResult { Error = ex }; }
        }

        private static HostDataTable Table(List<HostDataTable> tables, string name)
        {
            // Names are matched case-insensitively.
            var table = tables.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (table == null) { throw new InvalidOperationException("The procedure was given no table " + name + "."); }
            return table;
        }

        private static void WriteTable(HostDataTable table, string file, string delimiter)
        {
            // A header line from Columns, then one line per row, each cell passed through Quote.
            var lines = new List<string> { string.Join(delimiter, table.Columns.ConvertAll(c => Quote(c, delimiter))) };
            foreach (var row in table.Rows) { lines.Add(string.Join(delimiter, row.ConvertAll(c => Quote(c, delimiter)))); }
            // An existing file is overwritten.
            File.WriteAllLines(file, lines);
        }

        private static string Quote(string value, string delimiter)
        {
            value = value ?? string.Empty;
            // With "," the value Smith, "J" becomes "Smith, ""J"""; a value with neither the
            // delimiter nor a quote stays bare.
            return value.Contains(delimiter) || value.Contains("\"") ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        private static void WriteInvoices(HostDataTable documents, HostDataTable lineItems, string file, string customer, string date, string number)
        {
            var sb = new StringBuilder();
            // Three header lines declare the columns of the transaction line, the split lines and
            // the end marker; the lines below follow the same order.
            sb.AppendLine("!TRNS\tTRNSTYPE\tDATE\tACCNT\tNAME\tAMOUNT\tDOCNUM");
            sb.AppendLine("!SPL\tTRNSTYPE\tDATE\tACCNT\tNAME\tAMOUNT\tDOCNUM\tMEMO\tQNTY\tPRICE\tINVITEM");
            sb.AppendLine("!ENDTRNS");
            foreach (var doc in documents.Rows)
            {
                // Line items belong to a document when their key-column value equals the
                // document's.
                var key = Cell(documents, doc, "JalnoNixDocumentKey");
                var lines = lineItems == null ? new List<List<string>>() : lineItems.Rows.FindAll(r => Cell(lineItems, r, "JalnoNixDocumentKey") == key);
                decimal total = 0;
                // The total is the sum of the line amounts: 100.00 and 25.50 give 125.50 on the
                // TRNS line, and the split lines carry -100.00 and -25.50, so the invoice balances
                // to zero.
                foreach (var line in lines) { total += Number(Cell(lineItems, line, "Amount")); }
                // customer, date and number name columns of Documents; a name that isn't found
                // gives an empty field.
                var name = Cell(documents, doc, customer);
                var when = Cell(documents, doc, date);
                var docNumber = Cell(documents, doc, number);
                sb.AppendLine(string.Join("\t", "TRNS", "INVOICE", when, "Accounts Receivable", name, total.ToString(CultureInfo.InvariantCulture), docNumber));
                foreach (var line in lines)
                {
                    sb.AppendLine(string.Join("\t", "SPL", "INVOICE", when, "Sales", name, (-Number(Cell(lineItems, line, "Amount"))).ToString(CultureInfo.InvariantCulture), docNumber,
                        Cell(lineItems, line, "Description"), Cell(lineItems, line, "Quantity"), Cell(lineItems, line, "Rate"), Cell(lineItems, line, "Item")));
                }
                // ENDTRNS closes each invoice.
                sb.AppendLine("ENDTRNS");
            }
            // An existing file is overwritten.
            File.WriteAllText(file, sb.ToString());
        }

        private static string Cell(HostDataTable table, List<string> row, string column)
        {
            // The column is found by case-insensitive header; a row shorter than the header, or a
            // null cell, reads as empty.
            var i = table.Columns.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i < row.Count ? row[i] ?? string.Empty : string.Empty;
        }

        private static decimal Number(string text)
        {
            decimal value;
            // Dollar signs and commas are removed before parsing, so "$1,234.50" gives 1234.50.
            // NumberStyles.Any also accepts "(5)" as -5, and text that still won't parse counts as
            // 0.
            return decimal.TryParse((text ?? string.Empty).Replace("$", string.Empty).Replace(",", string.Empty).Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
