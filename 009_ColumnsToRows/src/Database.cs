/*
 * Builds a parameterized SELECT over one table and loads the result into a DataTable. The query
 * can have up to two equality filters and an optional sort. The SqlDataAdapter is handed back
 * through ref, and its generated insert and update commands later write changes to that table.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ColumnsToRows
{
    public class Database
    {
        public static DataTable GetTable(string tablename, ref SqlDataAdapter adapter, ref SqlConnection conn,
            string filterField = "", string filterValue = "", string filterField2 = "",
            string filterValue2 = "", string sortField = "")
        {
            // build the select stmt
            string stmt = "Select * from " + tablename;
            if (!string.IsNullOrWhiteSpace(filterField))
            {
                // Doubling "]" keeps a field name inside its bracketed identifier, so a]b becomes
                // [a]]b].
                stmt += " WHERE [" + filterField.Replace("]", "]]") + "] = @filtervalue";
            }

            if (!string.IsNullOrWhiteSpace(filterField2))
            {
                stmt += " AND [" + filterField2.Replace("]", "]]") + "] = @filtervalue2";
            }

            if (!string.IsNullOrWhiteSpace(sortField))
            {
                stmt += " ORDER BY [" + sortField.Replace("]", "]]") + "]";
            }

            adapter = new SqlDataAdapter(stmt, conn);
            // Both parameters are added whether or not a filter clause uses them.
            adapter.SelectCommand.Parameters.Add("@filtervalue", SqlDbType.VarChar).Value = filterValue;
            adapter.SelectCommand.Parameters.Add("@filtervalue2", SqlDbType.VarChar).Value = filterValue2;
            // get the command builder and set the insert and update commands
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            // If the command builder cannot generate these commands, the exception is ignored and
            // the table is still loaded for reading.
            try
            {
                adapter.InsertCommand = builder.GetInsertCommand();
                adapter.UpdateCommand = builder.GetUpdateCommand();
            }
            catch (Exception)
            {
                // continue
            }

            DataSet dataSet = new DataSet();
            adapter.Fill(dataSet, tablename);
            // The filled set holds only the table named tablename, so index 0 is that table.
            return dataSet.Tables[0];
        }
    }
}
