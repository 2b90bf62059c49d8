/*
 * Drives the database viewer through its real Windows Forms controls, which are found by name in
 * viewer.Controls. Each test gets a newly shown form whose viewer has loaded a fresh SQLite file
 * holding a Customers and an Orders table. Tests set text or click buttons, then
 * Application.DoEvents lets queued messages run before the grid, table list or status strip is
 * checked. Message boxes are modal and block the call that opens them, so a test that expects one
 * first starts a Windows Forms timer; its ticks run on the UI thread inside the box's loop and
 * close it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Peldevio.ApplicationFramework.Applications.DatabaseViewer;
using Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard;
using Xunit;

namespace Enterprise.Tests
{
    public class DatabaseViewerTests : IDisposable
    {
        private readonly Form form = new Form();
        private readonly DataBaseViewerControl viewer = new DataBaseViewerControl();
        /// <summary>
        /// The name is new for each test, so every test starts from the same two tables; the
        /// content is SQLite even though the file has the .sdf extension.
        /// </summary>
        private readonly string database = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sdf");

        public DatabaseViewerTests()
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    // The order amounts 25, 99 and 12 let a filter of Amount > 20 keep exactly two
                    // rows.
                    command.CommandText =
                        "CREATE TABLE Customers (Id INTEGER, Name NVARCHAR(50), Created DATETIME);" +
                        "INSERT INTO Customers VALUES (1, 'Ada', '2024-03-01 09:30:00'), (2, 'Ben', '2024-05-17 14:05:00');" +
                        "CREATE TABLE Orders (OrderId INTEGER, Amount INTEGER);" +
                        "INSERT INTO Orders VALUES (100, 25), (101, 99), (102, 12);";
                    command.ExecuteNonQuery();
                }
            }
            form.Controls.Add(viewer);
            form.Show();
            viewer.LoadDatabase(database);
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private DataGridView Grid
        {
            get { return ((DevExpress.XtraGrid.GridControl)viewer.Controls["m_GridControl"]).Grid; }
        }

        /// <summary>
        /// Cells are read through FormattedValue, so assertions see the text the grid shows, such
        /// as a formatted date, and not the stored value.
        /// </summary>
        private string[][] GridRows()
        {
            return Grid.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.FormattedValue)).ToArray()).ToArray();
        }

        /// <summary>
        /// If the query opens a modal box, PerformClick returns only once that box is closed.
        /// </summary>
        private void RunQuery(string query)
        {
            viewer.Controls["m_QueryTextBox"].Text = query;
            ((Button)viewer.Controls["m_RunQueryButton"]).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void ListsTablesAndShowsTheSelectedTableWithFormattedDates()
        {
            ListBox tables = (ListBox)viewer.Controls["m_TableNamesListBox"];
            Assert.Equal(new[] { "Customers", "Orders" }, tables.Items.Cast<string>());
            tables.SelectedIndex = 0;
            Application.DoEvents();

            // The dates must show as year-month-day with a 24-hour time, the same text as stored,
            // whatever the machine's culture.
            Assert.Equal(new[] { new[] { "1", "Ada", "2024-03-01 09:30:00" }, new[] { "2", "Ben", "2024-05-17 14:05:00" } }, GridRows());
        }

        [Fact]
        public void RunsATypedQueryAndExportsTheGridToXls()
        {
            RunQuery("SELECT OrderId, Amount FROM Orders WHERE Amount > 20 ORDER BY OrderId");
            Assert.Equal(new[] { new[] { "100", "25" }, new[] { "101", "99" } }, GridRows());

            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");
            DatabaseExportDialog dialog = new DatabaseExportDialog(viewer);
            dialog.ExportToExcel(file);

            using (FileStream stream = File.OpenRead(file))
            {
                ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // Row 0 holds the column names as text and the data rows hold numeric cells, so
                // row 2 is order 101 with amount 99. LastRowNum is zero-based, so 2 means the
                // header plus only the query's two rows, not all three orders.
                Assert.Equal("OrderId", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Amount", sheet.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal(101, sheet.GetRow(2).GetCell(0).NumericCellValue);
                Assert.Equal(99, sheet.GetRow(2).GetCell(1).NumericCellValue);
                Assert.Equal(2, sheet.LastRowNum);
            }
        }

        [Fact]
        public void AFailingQueryShowsItsErrorAndLeavesTheGridEmpty()
        {
            // A good query fills the grid first, so the checks below show that the failed query
            // cleared it.
            RunQuery("SELECT OrderId FROM Orders");
            string shown = null;
            // Polls every 200 ms, closes the first box captioned Invalid query, keeps its caption
            // and then stops.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Invalid query");
                if (box != null)
                {
                    shown = box.Text;
                    box.Close();
                    closer.Stop();
                }
            };
            closer.Start();

            RunQuery("SELECT * FROM NoSuchTable");

            Assert.Equal("Invalid query", shown);
            Assert.Null(Grid.DataSource);
            Assert.Empty(GridRows());
        }

        [Fact]
        public void AFileThatIsNoDatabaseKeepsTheLoadedOne()
        {
            // This timer closes every Error! box on each tick until it is stopped after the load
            // returns.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Error!").ToList())
                {
                    box.Close();
                }
            };
            closer.Start();
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sdf");
            viewer.LoadDatabase(missing);
            closer.Stop();

            // The failed load must not create the file, and the first database's two tables and
            // its status line must stay.
            Assert.False(File.Exists(missing));
            Assert.Equal(2, ((ListBox)viewer.Controls["m_TableNamesListBox"]).Items.Count);
            Assert.Equal("Imported database: " + database, ((StatusStrip)viewer.Controls["m_StatusStrip"]).Items[0].Text);
        }

        [Fact]
        public void DropAcceptsOnlySdfFilesAndLoadsTheDroppedOne()
        {
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".SDF");
            File.Copy(database, copy);
            // Calls the viewer's protected OnDragEnter or OnDragDrop by reflection, passing a
            // one-file FileName array with Copy as the only allowed effect and Effect starting as
            // None. It returns the args so the handler's choice can be read.
            Func<string, string, DragEventArgs> drag = (method, file) =>
            {
                DragEventArgs args = new DragEventArgs(new DataObject("FileName", new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { args });
                return args;
            };

            // The .txt path, which also does not exist, keeps None; the copy, whose extension is
            // upper case, is accepted with Copy.
            Assert.Equal(DragDropEffects.None, drag("OnDragEnter", Path.ChangeExtension(copy, ".txt")).Effect);
            Assert.Equal(DragDropEffects.Copy, drag("OnDragEnter", copy).Effect);
            drag("OnDragDrop", copy);

            Assert.Equal("Imported database: " + copy, ((StatusStrip)viewer.Controls["m_StatusStrip"]).Items[0].Text);
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// Counts this process's descriptors whose target is file by reading the links in
        /// /proc/self/fd, so it needs Linux's /proc. readlink returns the byte count without a
        /// closing zero, so only that many bytes are decoded; a result of -1 counts as no match.
        /// </summary>
        private static int OpenHandles(string file)
        {
            byte[] buffer = new byte[4096];
            return Directory.GetFiles("/proc/self/fd").Count(fd =>
            {
                int length = readlink(fd, buffer, buffer.Length);
                return length > 0 && Encoding.UTF8.GetString(buffer, 0, length) == file;
            });
        }

        [Fact]
        public void DisposingAnImporterClosesItsDatabaseFile()
        {
            // Taking the count before opening means other handles on the file don't matter: the
            // importer must add exactly one, and Dispose must remove it.
            int before = OpenHandles(database);
            IDatabaseImporter importer = new SDFDatabaseImporter(database);
            Assert.Equal(new[] { "Customers", "Orders" }, importer.TableNames);
            Assert.Equal(before + 1, OpenHandles(database));

            importer.Dispose();
            Assert.Equal(before, OpenHandles(database));
        }

        [Fact]
        public void ASqlServerConnectionFailureIsReportedAndTheWizardStaysOpen()
        {
            // A server on this machine that hangs up at once, so the connection fails without a wait.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            server.BeginAcceptTcpClient(r => server.EndAcceptTcpClient(r).Close(), null);
            DatabaseExportDialog dialog = new DatabaseExportDialog(viewer) { SdfFilePath = database };
            dialog.Show();
            dialog.ExportToSQL();
            // After ExportToSQL, the first child control is the page with the name and server
            // boxes and the OK button.
            Control page = dialog.Controls[0];
            page.Controls["m_DataBaseNameTextBox"].Text = "Exported";
            // host,port is how SQL Server names a port, so the connection goes to the listener.
            page.Controls["m_SQLServerTextBox"].Text = "localhost," + ((IPEndPoint)server.LocalEndpoint).Port;
            int boxes = 0;
            // Closes and counts every other form on each tick, so a second error box would make
            // the count 2.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != dialog && f != form).ToList())
                {
                    boxes++;
                    box.Close();
                }
            };
            closer.Start();
            ((Button)page.Controls["m_OKButton"]).PerformClick();
            closer.Stop();

            server.Stop();

            Assert.Equal(1, boxes);
            Assert.True(dialog.Visible);
            dialog.Close();
        }

        [Fact]
        public void CancelClosesTheExportWizard()
        {
            DatabaseExportDialog dialog = new DatabaseExportDialog(viewer);
            dialog.Show();
            Application.DoEvents();
            ((Button)dialog.Controls[0].Controls["m_CancelButton"]).PerformClick();
            Application.DoEvents();
            Assert.False(dialog.Visible);
        }
    }
}
