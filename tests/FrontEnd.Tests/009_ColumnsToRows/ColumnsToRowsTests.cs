/*
 * Tests a columns-to-rows conversion against a local MariaDB server, both as a built program and
 * by calling its conversion method directly. The end-to-end test runs the built executable under
 * mono against the fixed database columnstorows, seeded from schema.sql and example.sql. Every
 * other test works in a throwaway database that the constructor creates from schema.sql and
 * Dispose drops. Those tests insert column-table rows through Insert, call ConvertColumns by
 * reflection through Convert, and then read the row table and the flags back through Query.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using MySqlConnector;
using Xunit;

namespace FrontEnd.Tests.ColumnsToRows
{
    /// <summary>
    /// 009 on the MariaDB that ./run.sh's services() starts on 127.0.0.1:3306: the job through the
    /// program as built (its settings file, database columnstorows), the rules through its
    /// ConvertColumns on a database of the test's own.
    /// </summary>
    public class ColumnsToRowsTests : IDisposable
    {
        /// <summary>
        /// Holds no Database key: it is used to create or drop databases, and Conn appends the
        /// database name for everything else.
        /// </summary>
        private const string Server = "Server=127.0.0.1;User Id=frontend;Password=frontend;";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database, named
        /// with 8 hex characters of a new GUID.
        /// </summary>
        private readonly string database = "columnstorows_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private string Conn => Server + "Database=" + database + ";";

        /// <summary>
        /// Resolved once, when the class is first used, and shared by every test.
        /// </summary>
        private static readonly string SqlFolder = FindSqlFolder();

        public ColumnsToRowsTests()
        {
            Exec(Server, "CREATE DATABASE " + database);
            // Must follow the CREATE, because Conn names the database that this statement creates.
            Exec(Conn, File.ReadAllText(Path.Combine(SqlFolder, "schema.sql")));
        }

        public void Dispose()
        {
            Exec(Server, "DROP DATABASE " + database);
        }

        private static string FindSqlFolder()
        {
            // Walks up from the test binaries' folder until it finds an ancestor that holds
            // 009_ColumnsToRows/sql.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "009_ColumnsToRows", "sql")))
            {
                dir = dir.Parent;
            }

            return Path.Combine(dir.FullName, "009_ColumnsToRows", "sql");
        }

        private static void Exec(string connectionString, string sql, params object[] values)
        {
            using (var conn = new MySqlConnection(connectionString))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }

                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        private static DataTable Query(string connectionString, string sql)
        {
            var table = new DataTable();
            // The adapter opens and closes its own connection from the string, so no connection
            // stays open after Fill.
            using (var adapter = new MySqlDataAdapter(sql, connectionString))
            {
                adapter.Fill(table);
            }

            return table;
        }

        /// <summary>One column-table row; columns are "Name 1, Qty 1, ..." as in the schema.</summary>
        private void Insert(int orderNo, string flag, string columns, params object[] values)
        {
            // The markers start at @p2 because @p0 and @p1 take OrderNo and Flag. For example, two
            // values give "@p2, @p3".
            string marks = string.Join(", ", values.Select((v, i) => "@p" + (i + 2)));
            Exec(Conn, "INSERT INTO LPS_ColumnTable (OrderNo, Flag, " + columns + ") VALUES (@p0, @p1, " + marks + ")",
                new object[] { orderNo, flag }.Concat(values).ToArray());
        }

        /// <summary>Program.ConvertColumns, as Main calls it with the settings; returns what it printed.</summary>
        private string Convert()
        {
            // ConvertColumns is non-public and static, so it is found by reflection through the
            // assembly-qualified type name.
            var convert = Type.GetType("ColumnsToRows.Program, ColumnsToRows")
                .GetMethod("ConvertColumns", BindingFlags.NonPublic | BindingFlags.Static);
            var output = new StringWriter();
            var console = Console.Out;
            // The conversion's Console output is captured so that tests can assert on its
            // messages.
            Console.SetOut(output);
            try
            {
                convert.Invoke(null, new object[] { Conn, "LPS_ColumnTable", "LPS_RowTable", "Flag" });
            }
            finally
            {
                // This runs even when Invoke throws, so a failed conversion never leaves later
                // tests writing into this test's writer.
                Console.SetOut(console);
            }

            return output.ToString();
        }

        /// <summary>
        /// Ordering by RowId gives the rows in the order the conversion inserted them.
        /// </summary>
        private DataRow[] Rows() =>
            Query(Conn, "SELECT * FROM LPS_RowTable ORDER BY RowId").Rows.Cast<DataRow>().ToArray();

        private string FlagOf(int orderNo) =>
            (string)Query(Conn, "SELECT Flag FROM LPS_ColumnTable WHERE OrderNo = " + orderNo).Rows[0][0];

        [Fact]
        public void The_program_turns_the_example_into_rows_and_sets_the_flags()
        {
            // This is the database the built program's settings point to, so it cannot be made per
            // test the way the others are.
            const string db = Server + "Database=columnstorows;";
            Exec(Server, "CREATE DATABASE IF NOT EXISTS columnstorows");
            Exec(db, File.ReadAllText(Path.Combine(SqlFolder, "schema.sql")));
            Exec(db, File.ReadAllText(Path.Combine(SqlFolder, "example.sql")));
            try
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ColumnsToRows.exe");
                var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
                {
                    WorkingDirectory = Path.GetDirectoryName(exe),
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                using (var program = Process.Start(start))
                {
                    // Closing stdin gives the program end-of-input at once if it reads from the
                    // console.
                    program.StandardInput.Close();
                    // Stdout is read to the end before waiting, so a full output pipe cannot block
                    // the program while the test waits for it to exit.
                    string output = program.StandardOutput.ReadToEnd();
                    Assert.True(program.WaitForExit(60000));
                    // Empty output means the program printed no message during the run.
                    Assert.Equal("", output);
                }

                var rows = Query(db, "SELECT OrderNo, Name FROM LPS_RowTable ORDER BY RowId").Rows.Cast<DataRow>();
                Assert.Equal(new[] { "1001 Paper", "1001 Toner", "1002 Stapler" }, rows.Select(r => r[0] + " " + r[1]));
                var flags = Query(db, "SELECT Flag FROM LPS_ColumnTable").Rows.Cast<DataRow>();
                Assert.All(flags, r => Assert.Equal("1", r[0]));
            }
            finally
            {
                // Only the rows are removed: the database and its tables stay for the next run,
                // which reapplies schema.sql.
                Exec(db, "DELETE FROM LPS_RowTable; DELETE FROM LPS_ColumnTable");
            }
        }

        [Fact]
        public void Each_numbered_group_becomes_a_row_with_the_unnumbered_columns()
        {
            Insert(1, "0", "Customer, `Name 1`, `Qty 1`, `Name 2`, `Qty 2`, `Name 3`", "Smith", "Paper", 5, "Toner", 2, "Pen");

            Convert();

            // Group 3 has only a Name, so its Qty is DBNull, which concatenates as "". That is why
            // the third row ends in "Pen ".
            Assert.Equal(new[] { "1 Smith Paper 5", "1 Smith Toner 2", "1 Smith Pen " },
                Rows().Select(r => r["OrderNo"] + " " + r["Customer"] + " " + r["Name"] + " " + r["Qty"]));
            Assert.Equal("1", FlagOf(1));
        }

        [Fact]
        public void A_value_in_braces_is_split_into_name_value_columns()
        {
            Insert(1, "0", "Info, `Name 1`", "{\"Color\": \"red\", \"Size\": \"L\"}", "Stapler");

            Convert();

            var row = Rows().Single();
            // The Info value's keys Color and Size become columns of the row, beside the Name from
            // group 1.
            Assert.Equal(new object[] { "red", "L", "Stapler" }, new[] { row["Color"], row["Size"], row["Name"] });
        }

        [Fact]
        public void A_row_once_flagged_is_not_converted_again()
        {
            Insert(1, "0", "`Name 1`", "Paper");
            // Order 2 starts out flagged "1", so no conversion may ever produce a Folder row.
            Insert(2, "1", "`Name 1`", "Folder");

            Convert();
            // The second run must find no unflagged order left, so Paper is still the only row.
            Convert();

            Assert.Equal(new object[] { "Paper" }, Rows().Select(r => r["Name"]));
            Assert.Equal("1", FlagOf(1));
        }

        [Fact]
        public void A_column_the_row_table_lacks_is_reported_and_the_row_saved_without_it()
        {
            // Note is added only to the column table, so the row table has no column for it.
            Exec(Conn, "ALTER TABLE LPS_ColumnTable ADD Note VARCHAR(20)");
            Insert(1, "0", "Note, `Name 1`", "urgent", "Paper");

            string output = Convert();

            // The message names the column and its value.
            Assert.Contains("Column not found or wrong data type: Note, urgent", output);
            Assert.Equal(new object[] { "Paper" }, Rows().Select(r => r["Name"]));
            Assert.Equal("1", FlagOf(1));
        }
    }
}
