/*
 * Reads unflagged rows from a wide source table and turns each into several narrow rows. Columns
 * sharing a trailing number become one target row, and unnumbered columns are copied into each of
 * those rows. After the new rows are saved, the source row's flag is set to "1" and written back
 * through its own adapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ColumnsToRows
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                ConvertColumns(Properties.Settings.Default.ConnectionString, Properties.Settings.Default.ColumnTable,
                    Properties.Settings.Default.RowTable, Properties.Settings.Default.FlagField);
            }
            catch (Exception e)
            {
                Console.Write("Error Happened: " + e.Message);
                // Console.Read keeps the window open until input arrives, so the message can be
                // read.
                if (Properties.Settings.Default.StopOnError)
                {
                    Console.Read();
                }
            }
        }

        private static void ConvertColumns(string ConnectionString, string ColumnTable, string RowTable,
            string FlagField)
        {
            SqlConnection conn = new SqlConnection(ConnectionString);
            SqlDataAdapter columnAdaper = new SqlDataAdapter();
            SqlDataAdapter rowAdapter = new SqlDataAdapter();

            // Only source rows whose flag field equals "0" are loaded.
            var columnTable = Database.GetTable(ColumnTable, ref columnAdaper, ref conn, FlagField, "0");
            var rowTable = Database.GetTable(RowTable, ref rowAdapter, ref conn);

            foreach (DataRow row in columnTable.Rows)
            {
                // Keyed by trailing number. For columns Id, Name1, Qty1 and Name2, the keys are
                // "1" (Name, Qty) and "2" (Name).
                var rowElements = new Dictionary<string, Dictionary<string, string>>();
                foreach (DataColumn col in columnTable.Columns)
                {
                    var value = row[col].ToString();
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    var columnName = col.ColumnName;
                    // Empty values were skipped above, so a number whose columns are all empty
                    // gets no group and no target row.
                    if (char.IsDigit(columnName[columnName.Length - 1])) //is column with number
                    {
                        var number = GetNumber(columnName);
                        if (rowElements.ContainsKey(number))
                        {
                            var existing = rowElements[number];
                            AddValues(columnName, value, ref existing);
                        }
                        else
                        {
                            var entry = new Dictionary<string, string>();
                            AddValues(columnName, value, ref entry);

                            rowElements.Add(number, entry);
                        }
                    }
                }

                // Runs after every group exists so that each unnumbered value, such as Id, reaches
                // all groups. With no numbered values, nothing is written but the flag is still
                // set.
                foreach (DataColumn col in columnTable.Columns)
                {
                    var value = row[col].ToString();
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    var columnName = col.ColumnName;
                    if (!char.IsDigit(columnName[columnName.Length - 1])) //is column without number
                    {
                        foreach (var key in rowElements.Keys)
                        {
                            var item = rowElements[key];
                            AddValues(columnName, value, ref item);
                        }
                    }
                }

                foreach (var rowEntry in rowElements.Values)
                {
                    var newRow = rowTable.Rows.Add();

                    foreach (var kvp in rowEntry)
                    {
                        try
                        {
                            // An unknown column or unconvertible value is logged, and the row's
                            // remaining values are still set.
                            newRow[kvp.Key] = kvp.Value;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Column not found or wrong data type: " + kvp.Key + ", " + kvp.Value +
                                              Environment.NewLine + e.Message);
                        }
                    }
                }

                // Saving comes before the flag change, so a failed save propagates to Main and
                // leaves the source row unflagged.
                rowAdapter.Update(rowTable);

                row[FlagField] = "1";
                columnAdaper.Update(new[] {row});
            }
        }

        /// <summary>
        /// Stores the value under the column name with its trailing number removed. A value
        /// starting with "{" is also split into name/value pairs, so {"a":"1","b":"2"} adds a=1 and
        /// b=2. A key already present makes Dictionary.Add throw, which ends the run in Main.
        /// </summary>
        private static void AddValues(string columnName, string value, ref Dictionary<string, string> columns)
        {
            if (value.StartsWith("{"))
            {
                var values = value.Replace("{", "").Replace("}", "").Trim().Split(',');
                foreach (var item in values)
                {
                    var pair = item.Split(':');
                    columns.Add(pair[0].Replace("\"", "").Trim(), pair[1].Replace("\"", "").Trim());
                }
            }

            if (!string.IsNullOrEmpty(GetNumber(columnName)))
            {
                columnName = columnName.Replace(GetNumber(columnName), "").Trim();
            }

            columns.Add(columnName, value);
        }

        private static string GetNumber(string input)
        {
            // Digits are pushed while scanning backwards, and a stack enumerates last-pushed
            // first, which restores their order. "Qty12" pushes '2' then '1' and returns "12",
            // while a name with no trailing digits returns "".
            Stack<char> digits = new Stack<char>();

            for (var i = input.Length - 1; i >= 0; i--)
            {
                if (!char.IsNumber(input[i]))
                {
                    break;
                }

                digits.Push(input[i]);
            }

            return new string(digits.ToArray());
        }
    }
}
