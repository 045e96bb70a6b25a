// Part of the product's control library (Simple.ControlLibrary.DatabaseControl): the writer that
// puts rows into a child table, through ODBC as the saved connection names it.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using Simple.FileFunctions;

namespace Simple.ControlLibrary.DatabaseControl
{
    public sealed class TableRowWriter : IDisposable
    {
        private readonly OdbcConnection _connection;

        private TableRowWriter(OdbcConnection connection) { _connection = connection; }

        public static TableRowWriter Open(string connectionString, int connectTimeoutSeconds)
        {
            var connection = new OdbcConnection(Strings.GetConnectionString(connectionString, string.Empty, string.Empty));
            if (connectTimeoutSeconds > 0) { connection.ConnectionTimeout = connectTimeoutSeconds; }
            connection.Open();
            return new TableRowWriter(connection);
        }

        /// <summary>
        /// Inserts the rows in one transaction: all of them or, on an error, none. Blank column
        /// names and the cells under them are left out; a row shorter than the columns gets nulls.
        /// </summary>
        public int InsertRows(string tableName, IList<string> columns, IList<IList<string>> rows)
        {
            var quote = new OdbcCommandBuilder();
            var used = Enumerable.Range(0, columns.Count).Where(i => !string.IsNullOrWhiteSpace(columns[i])).ToList();
            var sql = "INSERT INTO " + quote.QuoteIdentifier(tableName, _connection) + " ("
                + string.Join(", ", used.Select(i => quote.QuoteIdentifier(columns[i].Trim(), _connection))) + ") VALUES ("
                + string.Join(", ", used.Select(i => "?")) + ")";
            var written = 0;
            using (var transaction = _connection.BeginTransaction())
            {
                foreach (var row in rows)
                {
                    using (var command = new OdbcCommand(sql, _connection, transaction))
                    {
                        foreach (var i in used) { command.Parameters.AddWithValue("p" + i, i < row.Count && row[i] != null ? (object)row[i] : DBNull.Value); }
                        written += command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
            return written;
        }

        public void Dispose() { _connection.Dispose(); }
    }
}
