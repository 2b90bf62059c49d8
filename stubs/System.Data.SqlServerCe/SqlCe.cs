// Stand-in for System.Data.SqlServerCe (SQL Server Compact), whose engine is native Windows code.
// It keeps the members the database viewer calls and hands the work on to SQLite (Mono.Data.Sqlite over
// the system's libsqlite3): a database file opened by path is a SQLite file.
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    [Flags]
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1,
        Scrollable = 2,
        Sensitive = 4,
        Insensitive = 8
    }

    /// <summary>The engine object of a database file; SQLite needs no engine of its own.</summary>
    public class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString)
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        public void Dispose()
        {
        }
    }

    public class SqlCeConnection : IDisposable
    {
        public SqlCeConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // SQL Server Compact refuses a file that does not exist; SQLite would create an empty one.
            Inner = new SqliteConnection("Data Source=" + builder["Data Source"] + ";FailIfMissing=True");
        }

        internal SqliteConnection Inner { get; private set; }

        public void Open()
        {
            Inner.Open();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(this);
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeCommand : IDisposable
    {
        // SQLite has no INFORMATION_SCHEMA: its table list is read from sqlite_master instead.
        private static readonly Regex InformationSchemaTables = new Regex(@"\bINFORMATION_SCHEMA\s*\.\s*TABLES\b", RegexOptions.IgnoreCase);
        private const string SqliteTables =
            "(SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%')";

        private readonly SqlCeConnection connection;

        internal SqlCeCommand(SqlCeConnection connection)
        {
            this.connection = connection;
        }

        public string CommandText { get; set; }

        internal static string ToSqlite(string commandText)
        {
            return InformationSchemaTables.Replace(commandText, SqliteTables);
        }

        /// <summary>Runs the query and keeps all its rows, so the result set can be read forward and bound.</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            using (SqliteCommand command = new SqliteCommand(ToSqlite(CommandText), connection.Inner))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return new SqlCeResultSet(table);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The rows of a query: read them in order, or bind the result set to a grid (IListSource).</summary>
    public class SqlCeResultSet : IListSource, IDisposable
    {
        private readonly DataTable table;
        private int position = -1;

        internal SqlCeResultSet(DataTable table)
        {
            this.table = table;
        }

        public int FieldCount
        {
            get { return table.Columns.Count; }
        }

        public bool ContainsListCollection
        {
            get { return false; }
        }

        public IList GetList()
        {
            return ((IListSource)table).GetList();
        }

        public bool Read()
        {
            if (position + 1 >= table.Rows.Count)
            {
                return false;
            }
            position++;
            return true;
        }

        public string GetString(int ordinal)
        {
            return (string)table.Rows[position][ordinal];
        }

        public Type GetFieldType(int ordinal)
        {
            return table.Columns[ordinal].DataType;
        }

        public void Dispose()
        {
            table.Dispose();
        }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter adapter;

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            adapter = new SqliteDataAdapter(SqlCeCommand.ToSqlite(selectCommandText), selectConnection.Inner);
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
