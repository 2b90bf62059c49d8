using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Data.SqlClient;
using System.Data;
using DevComponents.DotNetBar;

namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
    public partial class SQLServerExportControl : BaseExportDialogControl
    {
       
        #region Constructor

        public SQLServerExportControl(DatabaseExportDialog databaseExportDialog)
            : base(databaseExportDialog)
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string SdfFilePath { get; set; }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Imports the data from Sdf database into SQL Server.
        /// </summary>
        /// <returns>False when the server or the new database could not be had, so the user can
        /// change the input; true once the export ran, whatever its outcome.</returns>
        private bool CreateDatabaseAndCopyData()
        {
            //Gets the server.
            Server server = GetServerReference();
            // A null server means the failure was already shown to the user, so nothing more is
            // reported here.
            if (server == null)
                return false;
            //Creates the database.
            Database database = CreateNewDatabase(server);
            // A null result means the name is taken or creation failed, and the user has already
            // been told.
            if (database == null)
                return false;
            try
            {
                // The constructor opens the .sdf file. If that fails it shows its own message and
                // rethrows, so the catch below shows a second message.
                IDatabaseImporter importer = new SDFDatabaseImporter(SdfFilePath);

                //Gets the table contents and copy them in SQL.
                Dictionary<string, DataTable> tableContents = importer.Tables;
                // Only column names and types are copied, with no keys or constraints, so the
                // order in which tables are created does not matter.
                foreach (DataTable databaseTable in tableContents.Values)
                {
                //Creates the table.
                CreateTableAndInsertData(database, databaseTable);
                }
                // A failed bulk copy is rethrown by InsertDataInTable and shown by the catch below.
                MessageBox.Show("Export successful!");
            }
            catch (Exception exc)
            {
                MessageBox.Show("Problems to export database to SQL Server : " + exc.Message);
            }
            return true;
        }

        /// <summary>
        /// Gets the server reference.
        /// </summary>
        /// <returns></returns>
        private Server GetServerReference()
        {
            string connectionString = PrepareConnectionString();             
            try
            {
                SqlConnection sqlConnection = new SqlConnection(connectionString);
                // Opened here, so wrong credentials or an unreachable server are reported below.
                sqlConnection.Open();
                return new Server(new ServerConnection(sqlConnection));
            }
            catch (Exception exc)
            {
                MessageBox.Show("Problems to connect to database: " + exc.Message);
            }
            return null;
        }

        /// <summary>
        /// Prepares the connection string.
        /// </summary>
        /// <returns></returns>
        private string PrepareConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The text is used as typed, e.g. ".\SQLEXPRESS" or "(local)\SQLEXPRESS".
            builder.DataSource = m_SQLServerTextBox.Text;
            // The user name and password boxes are read only when Windows authentication is not
            // selected.
            if(m_WindowsAuthenticationRadioButton.Checked)
            {
                builder.IntegratedSecurity = true;
             } else
            {
                builder.UserID = m_UserNameTextBox.Text;
                builder.Password = m_PasswordTextBox.Text;
            }            
            // No InitialCatalog is set, so this targets the login's default database.
            // InsertDataInTable adds the new database name itself.
            return builder.ConnectionString;
        }

        /// <summary>
        /// Creates the new database.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        private Database CreateNewDatabase(Server server)
        {
            // The SMO collection indexer gives null for an unknown name. Export only ever goes
            // into a newly created database, never into an existing one.
            if (server.Databases[m_DataBaseNameTextBox.Text] != null)
            {
                MessageBox.Show(string.Format("A database with name {0} already exists. Please choose another name.", m_DataBaseNameTextBox.Text));
                return null;
            }
            Database database = null;
            try
            {
                database = new Database(server, m_DataBaseNameTextBox.Text);
                database.Create();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                return null;
            }           
            return database;
        }

        /// <summary>
        /// Creates the table and insert data.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="originalDataTable">The original data table.</param>
        private void CreateTableAndInsertData(Database database, DataTable originalDataTable)
        {
            //Database table to mimic original data table.
            Table table = new Table(database, originalDataTable.TableName);

            //Copy structure
            foreach(DataColumn originalColumn in originalDataTable.Columns)
            {
                // Columns are added in the same order as the DataTable's columns, because
                // SqlBulkCopy maps columns by ordinal when no mappings are given.
                Column column = new Column(table, originalColumn.ColumnName);
                column.DataType = GetDataType(originalColumn.DataType.ToString());
                table.Columns.Add(column);
            }
            // The table must exist on the server before the bulk copy writes into it.
            table.Create();
            //Copies the data.
            InsertDataInTable(originalDataTable);
        }

        /// <summary>
        /// Inserts the data in table.
        /// </summary>
        /// <param name="originalDataTable">The original data table.</param>
        private void InsertDataInTable(DataTable originalDataTable)
        {
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(PrepareConnectionString());
            // The destination table name is unqualified, so the catalog must be the new database
            // for the name to resolve there.
            connectionStringBuilder.InitialCatalog = m_DataBaseNameTextBox.Text;
            using (SqlConnection destinationConnection = new SqlConnection(connectionStringBuilder.ConnectionString)) 
            {
                destinationConnection.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(destinationConnection))
                {
                    bulkCopy.DestinationTableName = originalDataTable.TableName;
                    try
                    {
                        bulkCopy.WriteToServer(originalDataTable);
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc.Message);
                        throw;
                    }
                    destinationConnection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the data type.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <returns></returns>
        private DataType GetDataType(string dataType)
        {
            switch(dataType)
            {
                case "System.Boolean":
                    return DataType.Bit;                    
                case "System.Decimal":
                    // SMO takes scale first, then precision. This gives precision 18 and scale 2:
                    // up to 16 digits before the point and 2 after.
                    return DataType.Decimal(2, 18);
                case "System.Guid":
                    return DataType.UniqueIdentifier;
                case "System.String":
                    return DataType.NVarCharMax;
                case "System.Int16":
                // Int16 values are widened to int.
                case "System.Int32":
                    return DataType.Int;
                case "System.DateTime":
                    return DataType.DateTime;
                // Any other column type, e.g. Int64, Double or byte[], throws. This ends the
                // export at that table, and the catch in CreateDatabaseAndCopyData shows the
                // message.
                default:
                    throw new InvalidCastException();
            }
        }

        #endregion

        #region GUI Handlers

        /// <summary>
        /// Called when [OK button is clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnOKButtonClick(object sender, EventArgs e)
        {
            // Only an empty name is rejected. Whitespace and other characters are passed to the
            // server as they are.
            if (string.IsNullOrEmpty(m_DataBaseNameTextBox.Text))
            {
                MessageBox.Show("Database name cannot be empty!");
                return;
            }
            // The dialog stays open when the server or the new database could not be had, so the
            // user can change the input; otherwise it closes, every failure having been shown in a
            // message box.
            if (CreateDatabaseAndCopyData())
                m_DatabaseExportDialog.CloseExportDialog();
        }

        /// <summary>
        /// Called when [test connection button is clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTestConnectionButtonClick(object sender, EventArgs e)
        {
            // Open blocks the UI thread, so the wait cursor is the only feedback shown.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SqlConnection sqlConnection = new SqlConnection(PrepareConnectionString());
                sqlConnection.Open();
                sqlConnection.Close();
                MessageBox.Show("Connection succesful!");              
            } catch(Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            // Reached on both success and failure, because the catch does not rethrow.
            Cursor.Current = Cursors.Default;

        }

        #endregion
    }
}
