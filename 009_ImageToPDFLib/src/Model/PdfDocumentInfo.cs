/*
 * Holds the four metadata texts for a PDF. Every set raises a change notice with the property's
 * name, even when the value is unchanged, so bound editors update. Clear resets all four to null
 * through the setters, so each raises its own notice.
 */
using ImageToPDFLib.ViewModel;

namespace ImageToPDFLib.Model
{
    /// <summary>The metadata written into a PDF; a field left null is not written. Bound fields follow its changes.</summary>
    public class PdfDocumentInfo : BaseViewModel
    {
        private string _title;
        private string _author;
        private string _subject;
        private string _keywords;

        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }

        public string Author
        {
            get { return _author; }
            set { _author = value; NotifyPropertyChanged("Author"); }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; NotifyPropertyChanged("Subject"); }
        }

        public string Keywords
        {
            get { return _keywords; }
            set { _keywords = value; NotifyPropertyChanged("Keywords"); }
        }

        public void Clear()
        {
            Title = null;
            Author = null;
            Subject = null;
            Keywords = null;
        }
    }
}
