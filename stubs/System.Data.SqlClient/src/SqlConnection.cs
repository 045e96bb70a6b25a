// Stands in for System.Data.SqlClient.SqlConnection: a MariaDB connection (MySqlConnector); the
// connection string names Server, Database, User Id and Password as SQL Server's does.
using MySqlConnector;

namespace SqlClientOnMariaDb
{
    public sealed class SqlConnection
    {
        internal readonly MySqlConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new MySqlConnection(connectionString);
        }
    }
}
