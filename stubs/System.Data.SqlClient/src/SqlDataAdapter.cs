// Stands in for System.Data.SqlClient.SqlDataAdapter: a MySqlConnector adapter whose select text is
// turned from T-SQL's [bracket] quoting into MariaDB's `backtick` quoting.
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlClientOnMariaDb
{
    public sealed class SqlDataAdapter
    {
        // a string literal (left as it is) or a [bracketed] name, where ]] stands for ]
        private static readonly Regex Quoted = new Regex(@"'(?:[^']|'')*'|\[((?:[^\]]|\]\])*)\]");

        internal readonly MySqlDataAdapter Adapter;
        private SqlCommand insertCommand;
        private SqlCommand updateCommand;

        public SqlDataAdapter()
        {
            Adapter = new MySqlDataAdapter();
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            Adapter = new MySqlDataAdapter(ToMariaDb(selectCommandText), selectConnection.Connection);
            SelectCommand = new SqlCommand(Adapter.SelectCommand);
        }

        public SqlCommand SelectCommand { get; }

        public SqlCommand InsertCommand
        {
            get => insertCommand;
            set
            {
                insertCommand = value;
                Adapter.InsertCommand = value?.Command;
            }
        }

        public SqlCommand UpdateCommand
        {
            get => updateCommand;
            set
            {
                updateCommand = value;
                Adapter.UpdateCommand = value?.Command;
            }
        }

        public int Fill(DataSet dataSet, string srcTable) => Adapter.Fill(dataSet, srcTable);

        public int Update(DataTable dataTable) => Adapter.Update(dataTable);

        public int Update(DataRow[] dataRows) => Adapter.Update(dataRows);

        /// <summary>
        /// String literals match first and are kept, so brackets inside them stay; [a]]b] becomes
        /// `a]b`, and a backtick in a name is doubled. SqlClient sends the text unchanged.
        /// </summary>
        internal static string ToMariaDb(string tsql) =>
            Quoted.Replace(tsql, m => m.Value[0] == '\''
                ? m.Value
                : "`" + m.Groups[1].Value.Replace("]]", "]").Replace("`", "``") + "`");
    }
}
