namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
    /// <summary>
    /// The ExportSelectionControl partial class.
    /// </summary>
    partial class ExportSelectionControl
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
            this.m_ExcelRadioButton = new System.Windows.Forms.RadioButton();
            this.m_SQLServerRadioButton = new System.Windows.Forms.RadioButton();
            this.m_NextButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_ExcelRadioButton
            // 
            this.m_ExcelRadioButton.AutoSize = true;
            this.m_ExcelRadioButton.Checked = true;
            this.m_ExcelRadioButton.Location = new System.Drawing.Point(208, 132);
            this.m_ExcelRadioButton.Name = "m_ExcelRadioButton";
            this.m_ExcelRadioButton.Size = new System.Drawing.Size(122, 17);
            this.m_ExcelRadioButton.TabIndex = 0;
            this.m_ExcelRadioButton.TabStop = true;
            this.m_ExcelRadioButton.Text = "Export table to Excel";
            this.m_ExcelRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_SQLServerRadioButton
            // 
            this.m_SQLServerRadioButton.AutoSize = true;
            this.m_SQLServerRadioButton.Enabled = false;
            this.m_SQLServerRadioButton.Location = new System.Drawing.Point(208, 172);
            this.m_SQLServerRadioButton.Name = "m_SQLServerRadioButton";
            this.m_SQLServerRadioButton.Size = new System.Drawing.Size(201, 17);
            this.m_SQLServerRadioButton.TabIndex = 0;
            this.m_SQLServerRadioButton.Text = "Export entire database to SQL Server";
            this.m_SQLServerRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_NextButton
            // 
            this.m_NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_NextButton.Location = new System.Drawing.Point(393, 347);
            this.m_NextButton.Name = "m_NextButton";
            this.m_NextButton.Size = new System.Drawing.Size(75, 27);
            this.m_NextButton.TabIndex = 1;
            this.m_NextButton.Text = "Next";
            this.m_NextButton.UseVisualStyleBackColor = true;
            this.m_NextButton.Click += new System.EventHandler(this.OnNextButtonClick);
            // 
            // ExportSelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_NextButton);
            this.Controls.Add(this.m_SQLServerRadioButton);
            this.Controls.Add(this.m_ExcelRadioButton);
            this.Name = "ExportSelectionControl";
            this.Size = new System.Drawing.Size(554, 378);
            this.Controls.SetChildIndex(this.m_ExcelRadioButton, 0);
            this.Controls.SetChildIndex(this.m_SQLServerRadioButton, 0);
            this.Controls.SetChildIndex(this.m_NextButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton m_ExcelRadioButton;
        private System.Windows.Forms.RadioButton m_SQLServerRadioButton;
        private System.Windows.Forms.Button m_NextButton;

    }
}
