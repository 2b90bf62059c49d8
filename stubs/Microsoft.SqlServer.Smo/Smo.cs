// Stand-in for SQL Server Management Objects (SMO) and its ServerConnection: the served SMO packages take
// Microsoft.Data.SqlClient connections, the export wizard hands in System.Data.SqlClient ones. Only the
// members the SQL Server export calls: they send the matching T-SQL over the given connection.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
            SqlConnectionObject = sqlConnection;
        }

        public SqlConnection SqlConnectionObject { get; private set; }

        internal SqlCommand CreateCommand(string commandText)
        {
            if (SqlConnectionObject.State != ConnectionState.Open)
            {
                SqlConnectionObject.Open();
            }
            return new SqlCommand(commandText, SqlConnectionObject);
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    internal static class Names
    {
        internal static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
            Databases = new DatabaseCollection(this);
        }

        public ServerConnection ConnectionContext { get; private set; }

        public DatabaseCollection Databases { get; private set; }
    }

    public class DatabaseCollection
    {
        private readonly Server server;

        internal DatabaseCollection(Server server)
        {
            this.server = server;
        }

        /// <summary>The database of that name on the server, or null.</summary>
        public Database this[string name]
        {
            get
            {
                using (SqlCommand command = server.ConnectionContext.CreateCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name"))
                {
                    command.Parameters.AddWithValue("@name", name);
                    return (int)command.ExecuteScalar() > 0 ? new Database(server, name) : null;
                }
            }
        }
    }

    public class Database
    {
        public Database(Server server, string name)
        {
            Parent = server;
            Name = name;
        }

        public Server Parent { get; private set; }

        public string Name { get; private set; }

        public void Create()
        {
            using (SqlCommand command = Parent.ConnectionContext.CreateCommand("CREATE DATABASE " + Names.Quote(Name)))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public class Table
    {
        public Table(Database database, string name)
        {
            Parent = database;
            Name = name;
            Columns = new ColumnCollection();
        }

        public Database Parent { get; private set; }

        public string Name { get; private set; }

        public ColumnCollection Columns { get; private set; }

        public void Create()
        {
            List<string> columns = new List<string>();
            foreach (Column column in Columns)
            {
                // Every column is created NULL and the table always goes in the dbo schema, since
                // this stub has no Nullable or Schema property, which SMO's Column and Table have.
                columns.Add(Names.Quote(column.Name) + " " + column.DataType.SqlText + " NULL");
            }
            string text = "CREATE TABLE " + Names.Quote(Parent.Name) + ".dbo." + Names.Quote(Name) + " (" + string.Join(", ", columns) + ")";
            using (SqlCommand command = Parent.Parent.ConnectionContext.CreateCommand(text))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public class ColumnCollection : List<Column>
    {
    }

    public class Column
    {
        public Column(Table table, string name)
        {
            Parent = table;
            Name = name;
        }

        public Table Parent { get; private set; }

        public string Name { get; set; }

        public DataType DataType { get; set; }
    }

    public class DataType
    {
        private DataType(string sqlText)
        {
            SqlText = sqlText;
        }

        internal string SqlText { get; private set; }

        public static DataType Bit { get { return new DataType("bit"); } }

        public static DataType Int { get { return new DataType("int"); } }

        public static DataType DateTime { get { return new DataType("datetime"); } }

        public static DataType UniqueIdentifier { get { return new DataType("uniqueidentifier"); } }

        public static DataType Decimal(int scale, int precision)
        {
            return new DataType("decimal(" + precision + ", " + scale + ")");
        }

        public static DataType NVarCharMax { get { return new DataType("nvarchar(max)"); } }

        public static DataType VarChar(int maxLength)
        {
            return new DataType("varchar(" + maxLength + ")");
        }
    }
}
