/*
 * Shows a modal password prompt for a file. The message comes from resources and depends on
 * whether an owner password or an open password is needed. Both public methods insert the filename
 * into the message and pass it to one private helper.
 */
using ElvoZa.Resources;
using ElvoZa.WinFormsDialog;
using System.Windows.Forms;

namespace ElvoZa.Service
{
    public class PasswordDialogService : IPasswordDialogService
    {
        public string ShowOwnerPasswordDialog(string filename)
        {
            string message = string.Format(Strings.OwnerPasswordRequired, filename);

            return ShowPasswordDialog(filename, message);
        }

        public string ShowPasswordDialog(string filename)
        {
            string message = string.Format(Strings.fileIsPasswordProtected, filename);

            return ShowPasswordDialog(filename, message);
        }

        private string ShowPasswordDialog(string filename, string message)
        {
            string password = null;

            EnterPasswordDialog dialog = new EnterPasswordDialog(message);
            dialog.ShowDialog();

            // The typed password is returned only on OK, and any other dialog result returns null.
            if (dialog.DialogResult == DialogResult.OK)
            {
                password = dialog.Password;
            }

            return password;
        }
    }
}
