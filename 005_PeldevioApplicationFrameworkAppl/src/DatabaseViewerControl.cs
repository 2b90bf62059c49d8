namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer
{
    using System;
    using System.Windows.Forms;
    using System.Data.SqlServerCe;
    using System.IO;
    using Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard;

    public partial class DataBaseViewerControl : UserControl
    {
        #region Constants

        /// <summary>
        /// Only files with the .sdf extension are offered; drag-and-drop applies the same extension
        /// check separately in OnDragEnter.
        /// </summary>
        private const string SdfFileFilterString = "Sdf Files (*.sdf)|*.sdf";

        #endregion

        #region Private Fields

        private string m_SelectedSdfFile;
        private IDatabaseImporter m_SDFDatabaseImporter;
        private ExportWizard.DatabaseExportDialog m_DatabaseExportDialog;
        #endregion

        #region Constructors

        /// <summary> 
        /// Initializes a new instance of the <see cref="DataBaseViewerControl"/> class.
        /// </summary>
        public DataBaseViewerControl()
        {
            InitializeComponent();

            // AllowDrop is set in the designer. These handlers only decide which drops are
            // accepted and what happens with them.
            this.DragEnter += OnDragEnter;
            this.DragDrop += OnDragDrop;
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Resets the grid.
        /// </summary>
        private void ResetGrid()
        {
            // The previous result set is released once the grid lets go of it.
            IDisposable previous = m_GridControl.DataSource as IDisposable;
            m_GridControl.DataSource = null;
            if (previous != null)
                previous.Dispose();
            m_GridControl.Views[0].PopulateColumns();
        }

        /// <summary>
        /// Loads the database.
        /// </summary>
        private void LoadDatabase()
        {
            FileDialog dialog = new OpenFileDialog();
            dialog.Title = "Select Database";
            dialog.SupportMultiDottedExtensions = false;
            dialog.Filter = SdfFileFilterString;

            DialogResult result = dialog.ShowDialog();

            if (result != DialogResult.OK)
            {
                return;
            }

            LoadDatabase(dialog.FileName);
        }

        /// <summary>
        /// Loads the database.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void LoadDatabase(string fileName)
        {
            try
            {
                // The importer and path are assigned only after the constructor returns, so a file
                // that fails to open leaves the previously loaded database and table list in
                // place.
                m_SDFDatabaseImporter = new SDFDatabaseImporter(fileName);
                m_SelectedSdfFile = fileName;
                // The importer is assigned before the list is bound. If binding the names raises a
                // selection change, the handler already sees the new importer.
                m_TableNamesListBox.DataSource = m_SDFDatabaseImporter.TableNames;
                m_ToolStripStatusLabel.Text = "Imported database: " + fileName;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the query.
        /// </summary>
        private void RunQuery()
        {
            // Nothing has been loaded yet, so the click is ignored without a message.
            if (m_SDFDatabaseImporter == null)
            {
                return;
            }

            // A query made only of whitespace passes this check and goes to the importer.
            if (string.IsNullOrEmpty(m_QueryTextBox.Text))
            {
                MessageBox.Show(this, "No text in query field", "Invalid query");
                return;
            }

            // The grid is cleared first so the view's columns come from the new result set rather
            // than the previous one.
            this.ResetGrid();
            SqlCeResultSet resultSet = m_SDFDatabaseImporter.RunQuery(m_QueryTextBox.Text);
            m_GridControl.DataSource = resultSet;
            // This must run after binding, because the grid only has the result set's columns once
            // DataSource is set.
            SetColumnTypes(resultSet);
        }

        /// <summary>
        /// Converts the data object to file path.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns>file path</returns>
        private string ConvertDataObjectToFilePath(IDataObject dataObject)
        {
            // The "FileName" format carries an array of paths. Only the first path is used, so
            // dropping several files loads just one.
            string[] fileNames = dataObject.GetData("FileName") as string[];
            if ((fileNames == null) || (fileNames.Length == 0))
            {
                return null;
            }

            return fileNames[0];
        }

        /// <summary>
        /// Exports the grid to excel.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void ExportGridToExcel(string fileName)
        {
            // An empty name writes nothing.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            m_GridControl.ExportToXls(fileName);
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Created on first use and then reused, so the same dialog instance is shown on every
        /// export.
        /// </summary>
        private ExportWizard.DatabaseExportDialog DatabaseExportDialog
        {
            get
            {
                if (m_DatabaseExportDialog == null)
                {
                    m_DatabaseExportDialog = new ExportWizard.DatabaseExportDialog(this);
                }

                return m_DatabaseExportDialog;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Called when [select database button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSelectDatabaseButtonClick(object sender, EventArgs e)
        {
            LoadDatabase();
        }

        /// <summary>
        /// Called when [table names list box selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTableNamesListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection can change before any database has been loaded.
            if (m_SDFDatabaseImporter == null)
            {
                return;
            }

            this.ResetGrid();
            SqlCeResultSet resultSet = m_SDFDatabaseImporter.GetTableContents(m_TableNamesListBox.SelectedValue as string);
            m_GridControl.DataSource = resultSet;
            SetColumnTypes(resultSet);
        }

        /// <summary>
        /// Sets the column types.
        /// </summary>
        /// <param name="sqlCeResultSet">The sql ce result set.</param>
        private void SetColumnTypes(SqlCeResultSet sqlCeResultSet)
        {
            if (sqlCeResultSet == null)
            {
                return;
            }

            if (sqlCeResultSet.FieldCount == 0)
            {
                return;
            }

            // The designer sets a banded view as the main view. Any other view type skips the date
            // formatting.
            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView view = m_GridControl.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;
            if (view == null)
            {
                return;
            }

            // Grid columns are looked up by field ordinal in the first band. This relies on the
            // columns having been generated in result-set order.
            for (int columnIdx = 0; columnIdx < sqlCeResultSet.FieldCount; columnIdx++)
            {
                if (sqlCeResultSet.GetFieldType(columnIdx).Equals(typeof(DateTime)))
                {
                    // Dates show as four-digit year, month, day and 24-hour time, instead of the
                    // culture's short format.
                    view.Bands[0].Columns[columnIdx].DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                    view.Bands[0].Columns[columnIdx].DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
                    view.Bands[0].Columns[columnIdx].BestFit();
                }
            }
        }

        /// <summary>
        /// Called when [run query button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnRunQueryButtonClick(object sender, EventArgs e)
        {
            RunQuery();
        }

        /// <summary>
        /// Called when [drag enter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            string fileName = ConvertDataObjectToFilePath(e.Data);
            // The extension comparison ignores case. Returning leaves Effect at None, which
            // refuses the drop, so OnDragDrop never sees other files.
            if (string.IsNullOrEmpty(fileName) || (Path.GetExtension(fileName).ToLower() != ".sdf"))
            {
                return;
            }

            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Called when [drag drop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            LoadDatabase(ConvertDataObjectToFilePath(e.Data));
        }

        /// <summary>
        /// Called when [export button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnExportButtonClick(object sender, EventArgs e)
        {
            // m_SelectedSdfFile is set only after a load succeeds, so export needs an open
            // database.
            if (string.IsNullOrEmpty(m_SelectedSdfFile))
            {
                return;
            }

            DatabaseExportDialog.SdfFilePath = m_SelectedSdfFile;
            DatabaseExportDialog.ShowDialog();
        }
        #endregion
    }
}
