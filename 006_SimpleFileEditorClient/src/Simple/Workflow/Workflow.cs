// Stands in for the product's scripting-procedure library (Simple.Workflow), not in the repo:
// procedures (.sqb) in their plainest form, run behind the host's licence checks. The procedure
// list and editor windows belong to a later issue and throw until then.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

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
        /// <summary>
        /// Runs a procedure once the host's licence checks pass: the scripting licence, and the
        /// QuickBooks feature for a procedure with a QuickBooks step.
        /// </summary>
        public static WorkflowResult RunJob(string jobPath, Dictionary<string, string> parameters, object owner, List<HostDataTable> tables)
        {
            var options = WorkflowRuntime.Options ?? new WorkflowHostOptions();
            if (options.VerifyLicense == null || !options.VerifyLicense())
            {
                return new WorkflowResult { Error = new InvalidOperationException("Scripting procedures are not included in this license.") };
            }
            var procedure = Procedure.Load(jobPath);
            if (procedure.UsesQuickBooks && (options.VerifyQuickBooksFeature == null || !options.VerifyQuickBooksFeature()))
            {
                return new WorkflowResult { Error = new InvalidOperationException("QuickBooks export is not included in this license.") };
            }
            return procedure.Run(parameters, tables);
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
        private readonly XmlDocument _xml = new XmlDocument();

        public static Procedure Load(string path)
        {
            var procedure = new Procedure();
            procedure._xml.Load(path);
            return procedure;
        }

        public bool UsesQuickBooks
        {
            get { return _xml.SelectSingleNode("/PROCEDURE/STEP[starts-with(@action, 'QuickBooks')]") != null; }
        }

        public WorkflowResult Run(Dictionary<string, string> parameters, List<HostDataTable> tables)
        {
            try
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (XmlElement p in _xml.SelectNodes("/PROCEDURE/PARAMETER")) { values[p.GetAttribute("name")] = p.InnerText; }
                if (parameters != null) { foreach (var p in parameters) { values[p.Key] = p.Value; } }
                tables = tables ?? new List<HostDataTable>();
                foreach (XmlElement step in _xml.SelectNodes("/PROCEDURE/STEP"))
                {
                    Func<string, string> arg = name => Regex.Replace(step.GetAttribute(name), "%([^%]+)%", m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : m.Value);
                    switch (step.GetAttribute("action"))
                    {
                        case "WriteTable":
                            WriteTable(Table(tables, arg("table")), arg("file"), arg("delimiter").Length > 0 ? arg("delimiter") : ",");
                            break;
                        case "QuickBooksInvoices":
                            WriteInvoices(Table(tables, "Documents"), tables.Find(t => t.Name == "LineItems"), arg("file"), arg("customer"), arg("date"), arg("number"));
                            break;
                        default:
                            throw new NotSupportedException("Unknown procedure step: " + step.GetAttribute("action"));
                    }
                }
                return new WorkflowResult { Succeeded = true };
            }
            catch (Exception ex) { return new WorkflowResult { Error = ex }; }
        }

        private static HostDataTable Table(List<HostDataTable> tables, string name)
        {
            var table = tables.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (table == null) { throw new InvalidOperationException("The procedure was given no table " + name + "."); }
            return table;
        }

        private static void WriteTable(HostDataTable table, string file, string delimiter)
        {
            var lines = new List<string> { string.Join(delimiter, table.Columns.ConvertAll(c => Quote(c, delimiter))) };
            foreach (var row in table.Rows) { lines.Add(string.Join(delimiter, row.ConvertAll(c => Quote(c, delimiter)))); }
            File.WriteAllLines(file, lines);
        }

        private static string Quote(string value, string delimiter)
        {
            value = value ?? string.Empty;
            return value.Contains(delimiter) || value.Contains("\"") ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        private static void WriteInvoices(HostDataTable documents, HostDataTable lineItems, string file, string customer, string date, string number)
        {
            var sb = new StringBuilder();
            sb.AppendLine("!TRNS\tTRNSTYPE\tDATE\tACCNT\tNAME\tAMOUNT\tDOCNUM");
            sb.AppendLine("!SPL\tTRNSTYPE\tDATE\tACCNT\tNAME\tAMOUNT\tDOCNUM\tMEMO\tQNTY\tPRICE\tINVITEM");
            sb.AppendLine("!ENDTRNS");
            foreach (var doc in documents.Rows)
            {
                var key = Cell(documents, doc, "JalnoNixDocumentKey");
                var lines = lineItems == null ? new List<List<string>>() : lineItems.Rows.FindAll(r => Cell(lineItems, r, "JalnoNixDocumentKey") == key);
                decimal total = 0;
                foreach (var line in lines) { total += Number(Cell(lineItems, line, "Amount")); }
                var name = Cell(documents, doc, customer);
                var when = Cell(documents, doc, date);
                var docNumber = Cell(documents, doc, number);
                sb.AppendLine(string.Join("\t", "TRNS", "INVOICE", when, "Accounts Receivable", name, total.ToString(CultureInfo.InvariantCulture), docNumber));
                foreach (var line in lines)
                {
                    sb.AppendLine(string.Join("\t", "SPL", "INVOICE", when, "Sales", name, (-Number(Cell(lineItems, line, "Amount"))).ToString(CultureInfo.InvariantCulture), docNumber,
                        Cell(lineItems, line, "Description"), Cell(lineItems, line, "Quantity"), Cell(lineItems, line, "Rate"), Cell(lineItems, line, "Item")));
                }
                sb.AppendLine("ENDTRNS");
            }
            File.WriteAllText(file, sb.ToString());
        }

        private static string Cell(HostDataTable table, List<string> row, string column)
        {
            var i = table.Columns.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i < row.Count ? row[i] ?? string.Empty : string.Empty;
        }

        private static decimal Number(string text)
        {
            decimal value;
            return decimal.TryParse((text ?? string.Empty).Replace("$", string.Empty).Replace(",", string.Empty).Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
