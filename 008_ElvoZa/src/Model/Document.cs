using ElvoZa.DI;
using ElvoZa.Service;
using ImageToPDFLib.ViewModel;
using iTextSharp.text.pdf;
using Ninject;
using Ninject.Parameters;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ElvoZa.Model
{
    /// <summary>
    /// Metadata and file info of one PDF, bindable for the UI; every property setter raises change
    /// notification so bound views refresh.
    /// </summary>
    public class Document : BaseViewModel
    {
        private bool _isSelected;
        private string _title;
        private string _author;
        private string _subject;
        private string _keywords;
        private DateTime _creationDate;
        private DateTime _modificationDate;
        private int _pageCount;

        [XmlIgnore]
        [Inject]
        public IPasswordDialogService PasswordDialogService { get; set; }
        [XmlIgnore]
        public string Password { get; private set; }

        [XmlIgnore]
        public string ownerPassword { get; private set; }

        /// <summary>
        /// Leaves FullPath null, so RefreshDocInfo must not be called on an instance built this
        /// way.
        /// </summary>
        public Document()
        {
            Clear();
        }

        public Document(string pPassword, string pOwnerPassword)
        {
            Clear();
            Password = pPassword;
            ownerPassword = pOwnerPassword;
        }

        /// <summary>
        /// Resets both dates to now and clears the open and undo paths; metadata text fields are
        /// left as they are.
        /// </summary>
        public void Clear()
        {
            CreationDate = DateTime.Now;
            ModificationDate = DateTime.Now;
            Password = null;
            UndoFilenameFullPath = null;
        }

        public Document(string fullPath, string password = null, IPasswordDialogService passwordDialogService = null)
        {
            // Property injection fills PasswordDialogService from the container; an explicitly
            // passed service then overrides it.
            ServiceLocator.Kernel.Inject(this);

            if (passwordDialogService != null)
            {
                PasswordDialogService = passwordDialogService;
            }

            FullPath = fullPath;
            Password = password;
            // The owner password is never set through this constructor, so only the user password
            // is used when opening.
            ownerPassword = null;
            RefreshDocInfo();
        }

        /// <summary>
        /// Rereads metadata from disk; fields are blanked first so values missing from the file do
        /// not keep stale text.
        /// </summary>
        public void RefreshDocInfo()
        {
            Title = string.Empty;
            Author = string.Empty;
            Subject = string.Empty;
            Keywords = string.Empty;

            // An empty byte array means no password is handed to the reader.
            byte[] bytes = new byte[0];

            if (Password != null)
            {
                // ASCII encoding turns any non-ASCII password characters into '?', so such
                // passwords will not match.
                ASCIIEncoding encode = new ASCIIEncoding();
                bytes = encode.GetBytes(Password);
            }

            // Throws if the file is missing, unreadable or the password is wrong; fields are
            // already blanked by then.
            iTextSharp.text.pdf.PdfReader pdfReader = new iTextSharp.text.pdf.PdfReader(new RandomAccessFileOrArray(FullPath), bytes);
            PageCount = pdfReader.NumberOfPages;
            System.Collections.Hashtable info = pdfReader.Info;


            if (info != null)
            {
                if (info.ContainsKey("Title"))
                {
                    // The "as" cast yields null when the entry is not a string, so a field can end
                    // up null rather than empty.
                    Title = info["Title"] as string;
                }

                if (info.ContainsKey("Author"))
                {
                    Author = info["Author"] as string;
                }

                if (info.ContainsKey("Subject"))
                {
                    Subject = info["Subject"] as string;
                }

                if (info.ContainsKey("Keywords"))
                {
                    Keywords = info["Keywords"] as string;
                }
            }

            // The reader is closed before the file time queries; an exception earlier skips this
            // close.
            pdfReader.Close();
            // Dates come from the file system, not from the PDF's own date entries.
            this.ModificationDate = System.IO.File.GetLastWriteTime(FullPath);
            this.CreationDate = System.IO.File.GetCreationTime(FullPath);
            // Filename has no setter, so its change is raised here after a path may have changed.
            NotifyPropertyChanged("Filename");
        }

        public string FullPath { get; set; }

        public string Filename
        {
            get
            {
                return Path.GetFileName(FullPath);
            }
        }

        public string UndoFilenameFullPath { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public string Author
        {
            get { return _author; }
            set
            {
                _author = value;
                NotifyPropertyChanged("Author");
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                NotifyPropertyChanged("Subject");
            }
        }

        public string Keywords
        {
            get { return _keywords; }
            set
            {
                _keywords = value;
                NotifyPropertyChanged("Keywords");
            }
        }

        public DateTime CreationDate
        {
            get { return _creationDate; }
            set
            {
                _creationDate = value;
                NotifyPropertyChanged("CreationDate");
            }
        }

        public DateTime ModificationDate
        {
            get { return _modificationDate; }
            set
            {
                _modificationDate = value;
                NotifyPropertyChanged("ModificationDate");
            }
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

        /// <summary>
        /// Copies only metadata, dates and page count; FullPath, passwords, selection and undo path
        /// stay unchanged.
        /// </summary>
        internal void UpdateFrom(Document document)
        {
            Title = document.Title;
            Author = document.Author;
            Subject = document.Subject;
            Keywords = document.Keywords;
            CreationDate = document.CreationDate;
            ModificationDate = document.ModificationDate;
            PageCount = document.PageCount;
        }
    }
}
