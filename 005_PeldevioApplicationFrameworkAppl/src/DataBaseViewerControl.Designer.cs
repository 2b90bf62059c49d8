namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer
{
    partial class DataBaseViewerControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_SelectDatabaseButton = new System.Windows.Forms.Button();
            this.m_TableNamesListBox = new System.Windows.Forms.ListBox();
            this.m_GridControl = new DevExpress.XtraGrid.GridControl();
            this.m_BindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.m_QueryTextBox = new System.Windows.Forms.TextBox();
            this.m_RunQueryButton = new System.Windows.Forms.Button();
            this.m_ExportButton = new System.Windows.Forms.Button();
            this.m_StatusStrip = new System.Windows.Forms.StatusStrip();
            this.m_ToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.bandedGridView1 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_BindingSource)).BeginInit();
            this.m_StatusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SelectDatabaseButton
            // 
            this.m_SelectDatabaseButton.Location = new System.Drawing.Point(3, 3);
            this.m_SelectDatabaseButton.Name = "m_SelectDatabaseButton";
            this.m_SelectDatabaseButton.Size = new System.Drawing.Size(125, 23);
            this.m_SelectDatabaseButton.TabIndex = 0;
            this.m_SelectDatabaseButton.Text = "Select Database";
            this.m_SelectDatabaseButton.UseVisualStyleBackColor = true;
            this.m_SelectDatabaseButton.Click += new System.EventHandler(this.OnSelectDatabaseButtonClick);
            // 
            // m_TableNamesListBox
            // 
            this.m_TableNamesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.m_TableNamesListBox.FormattingEnabled = true;
            this.m_TableNamesListBox.HorizontalScrollbar = true;
            this.m_TableNamesListBox.Location = new System.Drawing.Point(3, 32);
            this.m_TableNamesListBox.Name = "m_TableNamesListBox";
            this.m_TableNamesListBox.Size = new System.Drawing.Size(197, 576);
            this.m_TableNamesListBox.TabIndex = 1;
            this.m_TableNamesListBox.SelectedIndexChanged += new System.EventHandler(this.OnTableNamesListBoxSelectedIndexChanged);
            // 
            // m_GridControl
            // 
            this.m_GridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GridControl.DataSource = this.m_BindingSource;
            this.m_GridControl.EmbeddedNavigator.Name = "";
            this.m_GridControl.Location = new System.Drawing.Point(206, 32);
            this.m_GridControl.MainView = this.bandedGridView1;
            this.m_GridControl.Name = "m_GridControl";
            this.m_GridControl.Size = new System.Drawing.Size(725, 602);
            this.m_GridControl.TabIndex = 2;
            this.m_GridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.bandedGridView1});
            // 
            // m_QueryTextBox
            // 
            this.m_QueryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_QueryTextBox.Location = new System.Drawing.Point(0, 639);
            this.m_QueryTextBox.Multiline = true;
            this.m_QueryTextBox.Name = "m_QueryTextBox";
            this.m_QueryTextBox.Size = new System.Drawing.Size(931, 87);
            this.m_QueryTextBox.TabIndex = 3;
            // 
            // m_RunQueryButton
            // 
            this.m_RunQueryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_RunQueryButton.Location = new System.Drawing.Point(3, 610);
            this.m_RunQueryButton.Name = "m_RunQueryButton";
            this.m_RunQueryButton.Size = new System.Drawing.Size(75, 23);
            this.m_RunQueryButton.TabIndex = 0;
            this.m_RunQueryButton.Text = "Run Query";
            this.m_RunQueryButton.UseVisualStyleBackColor = true;
            this.m_RunQueryButton.Click += new System.EventHandler(this.OnRunQueryButtonClick);
            // 
            // m_ExportButton
            // 
            this.m_ExportButton.Location = new System.Drawing.Point(134, 3);
            this.m_ExportButton.Name = "m_ExportButton";
            this.m_ExportButton.Size = new System.Drawing.Size(132, 22);
            this.m_ExportButton.TabIndex = 4;
            this.m_ExportButton.Text = "Export";
            this.m_ExportButton.UseVisualStyleBackColor = true;
            this.m_ExportButton.Click += new System.EventHandler(this.OnExportButtonClick);
            // 
            // m_StatusStrip
            // 
            this.m_StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ToolStripStatusLabel});
            this.m_StatusStrip.Location = new System.Drawing.Point(0, 707);
            this.m_StatusStrip.Name = "m_StatusStrip";
            this.m_StatusStrip.Size = new System.Drawing.Size(934, 22);
            this.m_StatusStrip.TabIndex = 5;
            this.m_StatusStrip.Text = "statusStrip1";
            // 
            // m_ToolStripStatusLabel
            // 
            this.m_ToolStripStatusLabel.Name = "m_ToolStripStatusLabel";
            this.m_ToolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // bandedGridView1
            // 
            this.bandedGridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand1});
            this.bandedGridView1.GridControl = this.m_GridControl;
            this.bandedGridView1.Name = "bandedGridView1";
            this.bandedGridView1.OptionsBehavior.Editable = false;
            this.bandedGridView1.OptionsCustomization.AllowGroup = false;
            this.bandedGridView1.OptionsSelection.MultiSelect = true;
            this.bandedGridView1.OptionsView.ColumnAutoWidth = false;
            this.bandedGridView1.OptionsView.ShowBands = false;
            this.bandedGridView1.OptionsView.ShowGroupPanel = false;
            // 
            // gridBand1
            // 
            this.gridBand1.Caption = "gridBand1";
            this.gridBand1.Name = "gridBand1";
            // 
            // DataBaseViewerControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_StatusStrip);
            this.Controls.Add(this.m_ExportButton);
            this.Controls.Add(this.m_QueryTextBox);
            this.Controls.Add(this.m_GridControl);
            this.Controls.Add(this.m_TableNamesListBox);
            this.Controls.Add(this.m_RunQueryButton);
            this.Controls.Add(this.m_SelectDatabaseButton);
            this.Name = "DataBaseViewerControl";
            this.Size = new System.Drawing.Size(934, 729);
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_BindingSource)).EndInit();
            this.m_StatusStrip.ResumeLayout(false);
            this.m_StatusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_SelectDatabaseButton;
        private System.Windows.Forms.ListBox m_TableNamesListBox;
        private DevExpress.XtraGrid.GridControl m_GridControl;
        private System.Windows.Forms.BindingSource m_BindingSource;
        private System.Windows.Forms.TextBox m_QueryTextBox;
        private System.Windows.Forms.Button m_RunQueryButton;
        private System.Windows.Forms.Button m_ExportButton;
        private System.Windows.Forms.StatusStrip m_StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel m_ToolStripStatusLabel;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
    }
}
