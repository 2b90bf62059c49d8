/*
 * Partial document model that takes the user and owner passwords when built and raises a change
 * notification whenever its page count is set.
 */
using ImageToPDFLib.ViewModel;

namespace ElvoZa.Model
{
    public partial class Document : BaseViewModel
    {
        private int _pageCount;

        public Document(string pPassword, string pOwnerPassword)
        {
            // Clear runs before the passwords are assigned.
            Clear();
            Password = pPassword;
            OwnerPassword = pOwnerPassword;
        }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }
            set
            {
                _pageCount = value;
                NotifyPropertyChanged("PageCount");
            }
        }
    }
}
