using System;
using System.Collections.Generic;
using System.Globalization;
using Simple.ControlLibrary.DatabaseControl;
using Simple.FileFunctions;
using Simple.Settings;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// Bridges OCRLLM's multi-row output to the destination database table fields. OCRLLM
    /// returns line items as one hard-return-delimited value; a field that has a
    /// destination table and column mapping is written to that table as one row per line item.
    ///
    /// Reuses the verification screen's own persistence layer (<see cref="TableRowWriter"/>) and
    /// the index verification screen's own table concepts (destination table, column mapping,
    /// foreign key, and the header-row exclusion rule). This class only supplies the trigger and
    /// the split-and-map step between them.
    /// </summary>
    public sealed class TableFieldExporter
    {
        /// <summary>
        /// Every member reads through this, so a null settings object is rejected here rather than
        /// on first use.
        /// </summary>
        private readonly UserSettings _settings;

        public TableFieldExporter(UserSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            _settings = settings;
        }

        /// <summary>Rows written during the last Export call (test visibility).</summary>
        public int RowsWritten { get; private set; }

        /// <summary>True when at least one field in the job is fully mapped to a table — the
        /// condition under which the write is offered to the user.</summary>
        public bool HasChildTableFields
        {
            get
            {
                foreach (IndexField field in _settings.ConfigFile.Job.Index.FieldList)
                {
                    if (IsChildTableField(field))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Exports every mapped field to its destination table. Returns an empty string on
        /// success; otherwise an operator-facing failure reason. Never throws on a database
        /// failure — the caller has already created the source record, so the reason is
        /// displayed for the operator to retry the child write.
        /// </summary>
        /// <param name="connectionString">Connection string resolved from the saved index item.</param>
        /// <param name="indexValues">Zero-based values in index order — foreign key sources.</param>
        /// <param name="outputFilePath">The saved output file (parent-record identifier).</param>
        /// <param name="batchId">The batch identifier.</param>
        /// <param name="connectTimeoutSeconds">Connect timeout for the destination server.</param>
        public string Export(string connectionString, IList<string> indexValues,
                             string outputFilePath, string batchId, int connectTimeoutSeconds)
        {
            // Cleared before the early returns so a skipped or failed export never reports a
            // previous call's count.
            RowsWritten = 0;

            // Outside index-database mode there is nothing to write, which counts as success
            // (empty string), not as an error.
            if (_settings.ConfigFile.Job.Database.DatabaseMode != DatabaseMode.IndexDatabase)
                return string.Empty;
            if (!HasChildTableFields)
                return string.Empty;
            if (string.IsNullOrWhiteSpace(connectionString))
                return "No database connection string was supplied for table field export.";
            if (indexValues == null)
                return "No index values were supplied for table field export.";

            try
            {
                // One writer serves every mapped field. A failing field returns at once, and rows
                // that earlier fields already wrote are not undone here.
                using (TableRowWriter writer = TableRowWriter.Open(connectionString, connectTimeoutSeconds))
                {
                    foreach (IndexField field in _settings.ConfigFile.Job.Index.FieldList)
                    {
                        if (!IsChildTableField(field))
                            continue;

                        string error = ExportField(writer, field, indexValues, outputFilePath, batchId);
                        // The first failing field stops the export, so later mapped fields are not
                        // attempted.
                        if (!string.IsNullOrEmpty(error))
                            return error;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, and only its message goes to the operator.
                Diag.Error("Table field export failed: " + ex);
                return "Table field export failed: " + ex.Message;
            }

            return string.Empty;
        }

        /// <summary>Writes one field's multi-row value to its table in one transaction.</summary>
        private string ExportField(TableRowWriter writer, IndexField field, IList<string> indexValues,
                                   string outputFilePath, string batchId)
        {
            // IndexValues is zero-based like the other index arrays in the editor; Number is the
            // field's 1-based position.
            int index = field.Number - 1;
            // Number 3 reads indexValues[2]. A Number of 0 or one past the end is skipped and
            // still reported as success.
            if (index < 0 || index >= indexValues.Count)
            {
                // No usable value for this field: skip it rather than abort the whole export.
                Diag.Write("Table field '" + field.Name + "' has no index value; skipping.", DiagLevel.Warning);
                return string.Empty;
            }

            string value = indexValues[index];
            // A blank value writes no rows and is not an error.
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            // Build the column list: the field's mapping plus a trailing foreign key when a FK
            // source is configured. The trailing value is appended after the mapped columns so
            // the mapped columns keep their positions.
            List<string> columns = new List<string>(field.TableColumns);
            string foreignKey = ResolveForeignKey(field, indexValues, outputFilePath, batchId);

            // Both a column name and a resolved value are needed. An empty string still counts as
            // a value, so a null file path or batch id writes an empty key.
            bool hasForeignKey = !string.IsNullOrWhiteSpace(field.TableForeignKey) && foreignKey != null;
            if (hasForeignKey)
                columns.Add(field.TableForeignKey);

            // The key is passed only when its column was added, so every row matches the column
            // list in width.
            List<IList<string>> rows = SplitTable(value, field, hasForeignKey ? foreignKey : null);
            // For example, a value holding only a header row gives zero rows and no insert.
            if (rows.Count == 0)
                return string.Empty;

            try
            {
                int written = writer.InsertRows(field.TableName, columns, rows);
                // Accumulates across fields, so after several fields it is the total for the whole
                // export.
                RowsWritten += written;
                Diag.Write(string.Format(CultureInfo.InvariantCulture,
                    "Table field '{0}': wrote {1} row(s) to {2}.", field.Name, written, field.TableName));
            }
            catch (Exception ex)
            {
                Diag.Error("Table field '" + field.Name + "' export failed: " + ex);
                return "Could not write rows for table field '" + field.Name + "' to table '"
                    + field.TableName + "': " + ex.Message;
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits a field's OCRLLM multi-row value back into per-row column lists. The separators
        /// are settings, never fixed constants.
        /// </summary>
        private List<IList<string>> SplitTable(string value, IndexField field, string foreignKey)
        {
            string rowSeparator = _settings.ConfigFile.Job.Ocr.OcrRowSeparator;
            string dictSeparator = _settings.ConfigFile.Job.Ocr.OcrDictSeparator;

            string[] lines = value.Split(new string[] { rowSeparator }, StringSplitOptions.None);
            List<IList<string>> rows = new List<IList<string>>();
            // The flag starts true when the template marks no header, so nothing is dropped.
            bool skippedHeader = !HasRetainedHeaderRow(field);
            int mappedCount = new List<string>(field.TableColumns).Count;
            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // Only the first non-blank row is ever a header, and it is
                // excluded only when the field's template carries an explicitly set, non-negative
                // row index.
                if (!skippedHeader)
                {
                    skippedHeader = true;
                    continue;
                }

                // StringSplitOptions.None keeps empty cells so positions stay aligned: "a||b"
                // gives "a", "", "b". When a foreign key is appended, the cells are first padded or
                // cut to the mapped column count so the key lands in its own column.
                List<string> columns = new List<string>(line.Split(new string[] { dictSeparator }, StringSplitOptions.None));
                if (foreignKey != null)
                {
                    while (columns.Count < mappedCount)
                        columns.Add(null);
                    if (columns.Count > mappedCount)
                        columns.RemoveRange(mappedCount, columns.Count - mappedCount);
                    columns.Add(foreignKey);
                }

                rows.Add(columns);
            }
            return rows;
        }

        /// <summary>
        /// Whether the field's template marks the first OCRLLM row as a header row. It does not
        /// examine the field index or the value contents — that determination belongs solely to
        /// the RecognitionZone template.
        /// </summary>
        private static bool HasRetainedHeaderRow(IndexField field)
        {
            if (string.IsNullOrEmpty(field.Template))
                return false;

            // Any one '|' segment marking a header is enough. Only text after the segment's first
            // comma is read: "z,0" marks a header, while "z,-1" and "z," do not.
            foreach (string segment in field.Template.Split(new char[] { '|' }))
            {
                int rowSeparatorIndex = segment.IndexOf(',');
                if (rowSeparatorIndex < 0)
                    continue;

                string rowPart = segment.Substring(rowSeparatorIndex + 1).Trim();
                // A negative or empty row index means there is no header row; an explicit
                // non-negative index means the first row is a header row.
                if (rowPart.Length > 0 && !rowPart.StartsWith("-", StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the approved foreign-key source token. Config-driven.
        /// </summary>
        private static string ResolveForeignKey(IndexField field, IList<string> indexValues,
                                                string outputFilePath, string batchId)
        {
            string source = field.TableForeignKeySource;
            if (string.IsNullOrWhiteSpace(source))
                return null;

            source = source.Trim();

            // Tokens are matched case-insensitively after trimming, so " file " selects the output
            // path.
            if (source.Equals("FILE", StringComparison.OrdinalIgnoreCase))
                return outputFilePath ?? string.Empty;

            if (source.Equals("BATCH", StringComparison.OrdinalIgnoreCase))
                return batchId ?? string.Empty;

            if (source.StartsWith("FIELD:", StringComparison.OrdinalIgnoreCase))
            {
                int fieldNumber;
                // "FIELD: 2" trims to 2 and reads indexValues[1].
                if (!int.TryParse(source.Substring("FIELD:".Length).Trim(),
                                  NumberStyles.Integer, CultureInfo.InvariantCulture, out fieldNumber))
                {
                    Diag.Warn("Unreadable foreign key source '" + source + "'; no key written.");
                    return null;
                }
                int index = fieldNumber - 1;
                if (index < 0 || index >= indexValues.Count)
                {
                    Diag.Warn("Foreign key field " + fieldNumber + " is out of range; no key written.");
                    return null;
                }
                // A null value becomes an empty string, so a key column is still written.
                return indexValues[index] ?? string.Empty;
            }

            // An unknown token gives null, which leaves the foreign-key column out entirely.
            Diag.Warn("Unrecognised foreign key source '" + source + "'; no key written.");
            return null;
        }

        /// <summary>Whether a field is fully mapped to a destination table — the condition
        /// under which its value is written as multiple rows instead of the shared item.</summary>
        private static bool IsChildTableField(IndexField field)
        {
            // Type is stored as text and compared with the enum member's name.
            return field != null
                && field.Type == FieldType.Table.ToString()
                && !string.IsNullOrWhiteSpace(field.TableName)
                && HasAnyColumnMapping(field);
        }

        private static bool HasAnyColumnMapping(IndexField field)
        {
            // Blank entries may appear among the columns, but at least one must be non-blank.
            // Blank entries still stay in the column list passed to InsertRows.
            foreach (string column in field.TableColumns)
            {
                if (!string.IsNullOrWhiteSpace(column))
                    return true;
            }
            return false;
        }
    }
}
