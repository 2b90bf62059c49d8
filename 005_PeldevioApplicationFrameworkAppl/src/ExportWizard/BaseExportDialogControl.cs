namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The BaseExportDialogControl partial class.
    /// </summary>
    public partial class BaseExportDialogControl : UserControl
    {
        /// <summary>
        /// The database export dialog.
        /// </summary>
        protected DatabaseExportDialog m_DatabaseExportDialog;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="BaseExportDialogControl"/>.
        /// </summary>
        public BaseExportDialogControl()
        {
            // This leaves m_DatabaseExportDialog null. Cancel needs an instance built through the
            // dialog overload.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseExportDialogControl"/> class.
        /// </summary>
        /// <param name="databaseExportDialog">The database export dialog.</param>
        public BaseExportDialogControl(DatabaseExportDialog databaseExportDialog) : this()
        {
            // ": this()" runs InitializeComponent before the dialog is stored.
            m_DatabaseExportDialog = databaseExportDialog;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        protected virtual void Cancel()
        {
            // The owning dialog decides how closing happens. Derived pages can override this to
            // add their own steps.
            m_DatabaseExportDialog.CloseExportDialog();
        }

        /// <summary>
        /// Called when [cancel button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Cancel();
        }
        #endregion


    }
}
