// Stands in for System.Data.SqlClient.SqlCommand and its parameters: wraps a MySqlConnector command.
using System;
using System.Data;
using MySqlConnector;

namespace SqlClientOnMariaDb
{
    public sealed class SqlCommand
    {
        internal readonly MySqlCommand Command;

        internal SqlCommand(MySqlCommand command)
        {
            Command = command;
            Parameters = new SqlParameterCollection(command.Parameters);
        }

        public SqlParameterCollection Parameters { get; }
    }

    public sealed class SqlParameterCollection
    {
        private readonly MySqlParameterCollection parameters;

        internal SqlParameterCollection(MySqlParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public MySqlParameter Add(string parameterName, SqlDbType sqlDbType)
        {
            // Only VarChar is accepted here, and any other SqlDbType throws NotSupportedException;
            // SqlClient's Add accepts every SqlDbType.
            if (sqlDbType != SqlDbType.VarChar)
            {
                throw new NotSupportedException("SqlDbType " + sqlDbType);
            }

            return parameters.Add(parameterName, MySqlDbType.VarChar);
        }
    }
}
