namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
    using System;

    /// <summary>
    /// The ExportSelectionControl partial class.
    /// </summary>
    public partial class ExportSelectionControl : BaseExportDialogControl
    {
        #region Constants

        private const string ExcelFileFilterString = "Excel (*.xls)|*.xls";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportSelectionControl"/> class.
        /// </summary>
        public ExportSelectionControl(DatabaseExportDialog databaseExportDialog) : base (databaseExportDialog)
        {
            // The base constructor has already built the Cancel button. This call adds this page's
            // controls on top of it.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when [next button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnNextButtonClick(object sender, EventArgs e)
        {
            // The SQL Server option is disabled in the designer and Excel starts checked, so this
            // is the branch users can reach.
            if (m_ExcelRadioButton.Checked)
            {
                ExportToExcel();
                return;
            }

            ExportToSQLServer();
        }

        /// <summary>
        /// Exports to SQL server.
        /// </summary>
        private void ExportToSQLServer()
        {
            m_DatabaseExportDialog.ExportToSQL();
        }

        /// <summary>
        /// Exports to excel.
        /// </summary>
        private void ExportToExcel()
        {
            using (System.Windows.Forms.FileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Title = "Export to";
                // The .xls filter matches the spreadsheet format the grid writes with ExportToXls.
                dialog.Filter = ExcelFileFilterString;

                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    m_DatabaseExportDialog.CloseExportDialog();
                    return;
                }

                m_DatabaseExportDialog.ExportToExcel(dialog.FileName);
            }
        }
        #endregion
    }
}
