// Member of the product's shared helper library (Simple.FileFunctions) that only 006 calls: the
// update of index records (the full text of a document) through ODBC, as the job's data source names it.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;

namespace Simple.FileFunctions
{
    public static class Database
    {
        /// <summary>
        /// Sets the update columns on every row of the table whose match columns hold the given
        /// values. Returns the number of rows changed.
        /// </summary>
        public static int UpdateMatchingRecords(string dataSource, string dataTable, Dictionary<string, object> matches, Dictionary<string, object> updates)
        {
            using (var connection = new OdbcConnection(Strings.GetConnectionString(dataSource, string.Empty, string.Empty)))
            {
                connection.Open();
                var quote = new OdbcCommandBuilder();
                var sql = new StringBuilder("UPDATE " + quote.QuoteIdentifier(dataTable, connection) + " SET ");
                using (var command = connection.CreateCommand())
                {
                    var first = true;
                    foreach (var update in updates)
                    {
                        sql.Append(first ? string.Empty : ", ").Append(quote.QuoteIdentifier(update.Key, connection)).Append(" = ?");
                        command.Parameters.AddWithValue(update.Key, update.Value ?? DBNull.Value);
                        first = false;
                    }
                    first = true;
                    foreach (var match in matches)
                    {
                        sql.Append(first ? " WHERE " : " AND ").Append(quote.QuoteIdentifier(match.Key, connection)).Append(" = ?");
                        command.Parameters.AddWithValue(match.Key, match.Value ?? DBNull.Value);
                        first = false;
                    }
                    command.CommandText = sql.ToString();
                    return command.ExecuteNonQuery();
                }
            }
        }
    }
}
