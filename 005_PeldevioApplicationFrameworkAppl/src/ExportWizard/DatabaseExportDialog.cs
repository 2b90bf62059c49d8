using System;
using System.Windows.Forms;

namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
    /// <summary>
    /// Export wizard dialog.
    /// </summary>
    public partial class DatabaseExportDialog : Form
    {
        private DataBaseViewerControl m_DatabaseViewerControl;

        private ExportSelectionControl m_ExportSelectionControl;

        private SQLServerExportControl m_SQLServerExportControl;

        public string SdfFilePath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseExportDialog"/> class.
        /// </summary>
        /// <param name="databaseViewerControl">The database viewer control.</param>
        public DatabaseExportDialog(DataBaseViewerControl databaseViewerControl)
        {
            InitializeComponent();           
            m_DatabaseViewerControl = databaseViewerControl;
            // Both pages are created once and kept for the dialog's lifetime. ShowControl only
            // swaps which one is displayed.
            m_ExportSelectionControl = new ExportSelectionControl(this);
            m_SQLServerExportControl = new SQLServerExportControl(this);            
        }

        /// <summary>
        /// Closes the export dialog.
        /// </summary>
        public void CloseExportDialog()
        {
            base.Close();
        }


        /// <summary>
        /// Raises the <see cref="E:Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The selection page is always shown first when the dialog loads.
            ShowControl(m_ExportSelectionControl);
            base.OnLoad(e);
        }

        /// <summary>
        /// Shows the control.
        /// </summary>
        /// <param name="control">The control.</param>
        private void ShowControl(Control control)
        {
            // Clear removes the previous page without disposing it, so the same instance can be
            // shown again.
            this.Controls.Clear();
            this.Controls.Add(control);
            // After Clear, index 0 is always the control just added.
            this.Controls[0].Dock = DockStyle.Fill;            
        }

        /// <summary>
        /// Exports to SQL.
        /// </summary>
        public void ExportToSQL()
        {
            // The path is copied at this moment, so SdfFilePath must be set on the dialog before
            // this is called.
            m_SQLServerExportControl.SdfFilePath = this.SdfFilePath;
            ShowControl(m_SQLServerExportControl);
        }

        /// <summary>
        /// Exports to excel.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void ExportToExcel(string fileName)
        {
            m_DatabaseViewerControl.ExportGridToExcel(fileName);
            // The Excel export runs synchronously and then closes the wizard.
            CloseExportDialog();
        }
    }
}
