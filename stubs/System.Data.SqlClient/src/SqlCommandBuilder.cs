// Stands in for System.Data.SqlClient.SqlCommandBuilder: MySqlConnector's builder over the adapter's
// select; like SQL Server's it throws on GetUpdateCommand when the table has no key.
using MySqlConnector;

namespace SqlClientOnMariaDb
{
    public sealed class SqlCommandBuilder
    {
        private readonly MySqlCommandBuilder builder;

        public SqlCommandBuilder(SqlDataAdapter adapter)
        {
            builder = new MySqlCommandBuilder(adapter.Adapter);
        }

        public SqlCommand GetInsertCommand() => new SqlCommand(builder.GetInsertCommand());

        public SqlCommand GetUpdateCommand() => new SqlCommand(builder.GetUpdateCommand());
    }
}
