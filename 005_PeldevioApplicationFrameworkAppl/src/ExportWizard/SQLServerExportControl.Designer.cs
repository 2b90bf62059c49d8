namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer.ExportWizard
{
   partial class SQLServerExportControl
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if(disposing && (components != null))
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
         this.m_OKButton = new System.Windows.Forms.Button();
         this.m_DataBaseNameTextBox = new System.Windows.Forms.TextBox();
         this.m_SQLServerTextBox = new System.Windows.Forms.TextBox();
         this.m_NewDatabaseNameLabel = new System.Windows.Forms.Label();
         this.m_SQLServerLabel = new System.Windows.Forms.Label();
         this.m_WindowsAuthenticationRadioButton = new System.Windows.Forms.RadioButton();
         this.m_SQLServerAuthenticationRadioButton = new System.Windows.Forms.RadioButton();
         this.m_UserNameLabel = new System.Windows.Forms.Label();
         this.m_UserNameTextBox = new System.Windows.Forms.TextBox();
         this.m_PasswordLabel = new System.Windows.Forms.Label();
         this.m_PasswordTextBox = new System.Windows.Forms.TextBox();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.m_SuperTooltip = new DevComponents.DotNetBar.SuperTooltip();
         this.m_TestConnectionButton = new System.Windows.Forms.Button();
         this.groupBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_OKButton
         // 
         this.m_OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
         this.m_OKButton.Location = new System.Drawing.Point(393, 347);
         this.m_OKButton.Name = "m_OKButton";
         this.m_OKButton.Size = new System.Drawing.Size(75, 27);
         this.m_OKButton.TabIndex = 15;
         this.m_OKButton.Text = "OK";
         this.m_OKButton.UseVisualStyleBackColor = true;
         this.m_OKButton.Click += new System.EventHandler(this.OnOKButtonClick);
         // 
         // m_DataBaseNameTextBox
         // 
         this.m_DataBaseNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.m_DataBaseNameTextBox.Location = new System.Drawing.Point(114, 6);
         this.m_DataBaseNameTextBox.Name = "m_DataBaseNameTextBox";
         this.m_DataBaseNameTextBox.Size = new System.Drawing.Size(429, 20);
         this.m_SuperTooltip.SetSuperTooltip(this.m_DataBaseNameTextBox, new DevComponents.DotNetBar.SuperTooltipInfo("New Database Name", "", "The name of the database to be created.", null, null, DevComponents.DotNetBar.eTooltipColor.Gray));
         this.m_DataBaseNameTextBox.TabIndex = 0;
         // 
         // m_SQLServerTextBox
         // 
         this.m_SQLServerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.m_SQLServerTextBox.Location = new System.Drawing.Point(113, 50);
         this.m_SQLServerTextBox.Name = "m_SQLServerTextBox";
         this.m_SQLServerTextBox.Size = new System.Drawing.Size(430, 20);
         this.m_SuperTooltip.SetSuperTooltip(this.m_SQLServerTextBox, new DevComponents.DotNetBar.SuperTooltipInfo("SQL Server Name", "", "Specify the path and the name of the SQL Server. A local server is either specif" +
                     "ied with \"(local)\\\" or \".\\\" e.g:\r\n\r\n(local)\\SQLEXPRESS    or\r\n.\\SQLEXPRESS", null, null, DevComponents.DotNetBar.eTooltipColor.Gray));
         this.m_SQLServerTextBox.TabIndex = 1;
         // 
         // m_NewDatabaseNameLabel
         // 
         this.m_NewDatabaseNameLabel.AutoSize = true;
         this.m_NewDatabaseNameLabel.Location = new System.Drawing.Point(3, 9);
         this.m_NewDatabaseNameLabel.Name = "m_NewDatabaseNameLabel";
         this.m_NewDatabaseNameLabel.Size = new System.Drawing.Size(112, 13);
         this.m_NewDatabaseNameLabel.TabIndex = 6;
         this.m_NewDatabaseNameLabel.Text = "New Database Name:";
         // 
         // m_SQLServerLabel
         // 
         this.m_SQLServerLabel.AutoSize = true;
         this.m_SQLServerLabel.Location = new System.Drawing.Point(3, 53);
         this.m_SQLServerLabel.Name = "m_SQLServerLabel";
         this.m_SQLServerLabel.Size = new System.Drawing.Size(72, 13);
         this.m_SQLServerLabel.TabIndex = 5;
         this.m_SQLServerLabel.Text = "Server Name:";
         // 
         // m_WindowsAuthenticationRadioButton
         // 
         this.m_WindowsAuthenticationRadioButton.AutoSize = true;
         this.m_WindowsAuthenticationRadioButton.Checked = true;
         this.m_WindowsAuthenticationRadioButton.Location = new System.Drawing.Point(5, 19);
         this.m_WindowsAuthenticationRadioButton.Name = "m_WindowsAuthenticationRadioButton";
         this.m_WindowsAuthenticationRadioButton.Size = new System.Drawing.Size(162, 17);
         this.m_WindowsAuthenticationRadioButton.TabIndex = 2;
         this.m_WindowsAuthenticationRadioButton.TabStop = true;
         this.m_WindowsAuthenticationRadioButton.Text = "Use Windows Authentication";
         this.m_WindowsAuthenticationRadioButton.UseVisualStyleBackColor = true;
         // 
         // m_SQLServerAuthenticationRadioButton
         // 
         this.m_SQLServerAuthenticationRadioButton.AutoSize = true;
         this.m_SQLServerAuthenticationRadioButton.Location = new System.Drawing.Point(5, 40);
         this.m_SQLServerAuthenticationRadioButton.Name = "m_SQLServerAuthenticationRadioButton";
         this.m_SQLServerAuthenticationRadioButton.Size = new System.Drawing.Size(173, 17);
         this.m_SQLServerAuthenticationRadioButton.TabIndex = 3;
         this.m_SQLServerAuthenticationRadioButton.Text = "Use SQL Server Authentication";
         this.m_SQLServerAuthenticationRadioButton.UseVisualStyleBackColor = true;
         // 
         // m_UserNameLabel
         // 
         this.m_UserNameLabel.AutoSize = true;
         this.m_UserNameLabel.Location = new System.Drawing.Point(34, 60);
         this.m_UserNameLabel.Name = "m_UserNameLabel";
         this.m_UserNameLabel.Size = new System.Drawing.Size(61, 13);
         this.m_UserNameLabel.TabIndex = 5;
         this.m_UserNameLabel.Text = "User name:";
         // 
         // m_UserNameTextBox
         // 
         this.m_UserNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.m_UserNameTextBox.Location = new System.Drawing.Point(114, 57);
         this.m_UserNameTextBox.Name = "m_UserNameTextBox";
         this.m_UserNameTextBox.Size = new System.Drawing.Size(423, 20);
         this.m_UserNameTextBox.TabIndex = 4;
         // 
         // m_PasswordLabel
         // 
         this.m_PasswordLabel.AutoSize = true;
         this.m_PasswordLabel.Location = new System.Drawing.Point(34, 86);
         this.m_PasswordLabel.Name = "m_PasswordLabel";
         this.m_PasswordLabel.Size = new System.Drawing.Size(56, 13);
         this.m_PasswordLabel.TabIndex = 5;
         this.m_PasswordLabel.Text = "Password:";
         // 
         // m_PasswordTextBox
         // 
         this.m_PasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.m_PasswordTextBox.Location = new System.Drawing.Point(114, 83);
         this.m_PasswordTextBox.Name = "m_PasswordTextBox";
         this.m_PasswordTextBox.PasswordChar = '*';
         this.m_PasswordTextBox.Size = new System.Drawing.Size(423, 20);
         this.m_PasswordTextBox.TabIndex = 5;
         // 
         // groupBox2
         // 
         this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.groupBox2.Controls.Add(this.m_SQLServerAuthenticationRadioButton);
         this.groupBox2.Controls.Add(this.m_PasswordTextBox);
         this.groupBox2.Controls.Add(this.m_WindowsAuthenticationRadioButton);
         this.groupBox2.Controls.Add(this.m_UserNameTextBox);
         this.groupBox2.Controls.Add(this.m_PasswordLabel);
         this.groupBox2.Controls.Add(this.m_UserNameLabel);
         this.groupBox2.Location = new System.Drawing.Point(6, 76);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new System.Drawing.Size(543, 116);
         this.groupBox2.TabIndex = 12;
         this.groupBox2.TabStop = false;
         this.groupBox2.Text = "Logon to the server";
         // 
         // m_SuperTooltip
         // 
         this.m_SuperTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
         // 
         // m_TestConnectionButton
         // 
         this.m_TestConnectionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.m_TestConnectionButton.Location = new System.Drawing.Point(6, 347);
         this.m_TestConnectionButton.Name = "m_TestConnectionButton";
         this.m_TestConnectionButton.Size = new System.Drawing.Size(116, 27);
         this.m_TestConnectionButton.TabIndex = 13;
         this.m_TestConnectionButton.Text = "Test Connection";
         this.m_TestConnectionButton.UseVisualStyleBackColor = true;
         this.m_TestConnectionButton.Click += new System.EventHandler(this.OnTestConnectionButtonClick);
         // 
         // SQLServerExportControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.m_TestConnectionButton);
         this.Controls.Add(this.m_SQLServerTextBox);
         this.Controls.Add(this.groupBox2);
         this.Controls.Add(this.m_SQLServerLabel);
         this.Controls.Add(this.m_DataBaseNameTextBox);
         this.Controls.Add(this.m_NewDatabaseNameLabel);
         this.Controls.Add(this.m_OKButton);
         this.Name = "SQLServerExportControl";
         this.Size = new System.Drawing.Size(555, 379);
         this.Controls.SetChildIndex(this.m_OKButton, 0);
         this.Controls.SetChildIndex(this.m_NewDatabaseNameLabel, 0);
         this.Controls.SetChildIndex(this.m_DataBaseNameTextBox, 0);
         this.Controls.SetChildIndex(this.m_SQLServerLabel, 0);
         this.Controls.SetChildIndex(this.groupBox2, 0);
         this.Controls.SetChildIndex(this.m_SQLServerTextBox, 0);
         this.Controls.SetChildIndex(this.m_TestConnectionButton, 0);
         this.groupBox2.ResumeLayout(false);
         this.groupBox2.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.Button m_OKButton;
      private System.Windows.Forms.TextBox m_DataBaseNameTextBox;
      private System.Windows.Forms.TextBox m_SQLServerTextBox;
      private System.Windows.Forms.Label m_NewDatabaseNameLabel;
      private System.Windows.Forms.Label m_SQLServerLabel;
      private System.Windows.Forms.RadioButton m_WindowsAuthenticationRadioButton;
      private System.Windows.Forms.RadioButton m_SQLServerAuthenticationRadioButton;
      private System.Windows.Forms.Label m_UserNameLabel;
      private System.Windows.Forms.TextBox m_UserNameTextBox;
      private System.Windows.Forms.Label m_PasswordLabel;
      private System.Windows.Forms.TextBox m_PasswordTextBox;
      private System.Windows.Forms.GroupBox groupBox2;
      private DevComponents.DotNetBar.SuperTooltip m_SuperTooltip;
      private System.Windows.Forms.Button m_TestConnectionButton;
   }
}
