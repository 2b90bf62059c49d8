/*
 * A fixed-size form that shows a message above a masked text box and hands back the typed text
 * through Password. Enter presses OK and Escape presses Cancel through AcceptButton and
 * CancelButton. Password holds whatever was typed either way, so the caller reads DialogResult to
 * tell the two apart.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElvoZa.WinFormsDialog
{
    /// <summary>Asks for a password, with the given message above the box.</summary>
    public class EnterPasswordDialog : Form
    {
        private readonly TextBox m_PasswordTextBox = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };

        public EnterPasswordDialog(string message)
        {
            Text = Resources.Strings.ApplicationName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(380, 120);
            Padding = new Padding(10);
            Label label = new Label { Text = message, Dock = DockStyle.Top, Height = 48 };
            // Setting DialogResult on the buttons makes a click close the form with that result.
            // Their fixed positions fit the 120-pixel-high client area.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(210, 84) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 84) };
            // Docked controls are laid out from the last one added to the first. The label, added
            // after the text box, therefore takes the top edge, and the box sits below it.
            Controls.Add(m_PasswordTextBox);
            Controls.Add(label);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Password
        {
            get { return m_PasswordTextBox.Text; }
        }
    }
}
