using System;
using System.IO;
using System.Xml.Serialization;
using ElvoZa.DI;
using ElvoZa.Service;
using ImageToPDFLib.ViewModel;
using Ninject;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp;

namespace ElvoZa.Model
{
    /// <summary>
    /// Metadata of one PDF file as shown in the UI. The property setters only raise change
    /// notifications; nothing is written to the file from this class.
    /// </summary>
    public partial class Document : BaseViewModel
    {
        private bool _isSelected;

        private string _title;
        private string _author;
        private string _subject;
        private string _keywords;
        private DateTime _creationDate;
        private DateTime _modificationDate;
        private string _creator;
        private string _producer;

        /// <summary>
        /// XmlIgnore keeps the service and the passwords out of saved templates, since
        /// DocumentTemplate derives from this class.
        /// </summary>
        [XmlIgnore]
        [Inject]
        public IPasswordDialogService PasswordDialogService { get; set; }

        [XmlIgnore]
        public string Password { get; private set; }

        /// <summary>
        /// This is set only if user password not set or if owner-password instead of user-password was entered
        /// </summary>
        [XmlIgnore]
        public string OwnerPassword { get; private set; }

        /// <summary>
        /// Used by XML deserialization and by templates. It opens no file and performs no
        /// injection.
        /// </summary>
        public Document()
        {
            Clear();
        }

        /// <summary>
        /// Fields are reset to empty strings rather than null so string searches on them work.
        /// FullPath and OwnerPassword are left as they are.
        /// </summary>
        public void Clear()
        {
            Title = string.Empty;
            Author = string.Empty;
            Subject = string.Empty;
            Keywords = string.Empty;
            CreationDate = DateTime.Now;
            ModificationDate = DateTime.Now;
            Creator = string.Empty;
            Producer = string.Empty;
            Password = null;
            UndoFilenameFullPath = null;
        }

        /// <summary>
        /// Reads the file's metadata right away, so a bad path or a password failure throws from
        /// the constructor.
        /// </summary>
        public Document(string fullPath, string password = null, IPasswordDialogService passwordDialogService = null)
        {
            // Ninject helper inject method
            ServiceLocator.Kernel.Inject(this);

            // An explicitly passed service takes precedence over the injected one.
            if (passwordDialogService != null)
            {
                // override the injected PasswordDialogService
                PasswordDialogService = passwordDialogService;
            }

            FullPath = fullPath;
            Password = password;
            OwnerPassword = null;
            RefreshDocInfo();
        }

        /// <summary>
        /// Tries the remembered owner password first, then the user password, then no password.
        /// Only Modify mode prompts for an owner password on a password error and retries. The
        /// caller must dispose the returned document.
        /// </summary>
        public PdfDocument Open(PdfDocumentOpenMode openMode)
        {
            PdfDocument pdfDocument = null;

            try
            {
                if (OwnerPassword != null)
                {
                    // try to open with owner password
                    pdfDocument = PdfReader.Open(FullPath, OwnerPassword, openMode);
                }
                else if (Password != null)
                {
                    // Password (or user password, same thing) has been previously entered once. Try to use again.
                    // A wrong one, or a user password where modifying needs the owner's, throws a PdfReaderException.
                    pdfDocument = PdfReader.Open(FullPath, Password, openMode);
                }
                else
                {
                    // try to open without passwords (for files which access is not restricted)
                    pdfDocument = PdfReader.Open(FullPath, openMode);
                }
            }
            catch (Exception ex)
            {
                if (openMode != PdfDocumentOpenMode.Modify)
                {
                    // the password is only asked for when opening for modification; otherwise forward this exception.
                    throw ex;
                }

                // Password problems are the reader's own exceptions (a missing owner password or a
                // wrong one); other failures are forwarded.
                if (ex is PdfReaderException)
                {
                    // is password required or was entered an incorrect password?

                    OwnerPassword = PasswordDialogService.ShowOwnerPasswordDialog(System.IO.Path.GetFileName(FullPath));

                    // The recursive call prompts again after each wrong password until the dialog
                    // returns null.
                    if (OwnerPassword != null)
                    {
                        // try again
                        return Open(openMode);
                    }
                    else
                    {
                        // most likely user just decided to cancel the opening
                        throw ex;
                    }
                }
                else
                {
                    throw ex;
                }
            }

            return pdfDocument;

        }

        public void RefreshDocInfo()
        {
            // ReadOnly mode never prompts, so a password error here reaches the caller.
            var pdfDocument = Open(PdfDocumentOpenMode.ReadOnly);
            PageCount = pdfDocument.PageCount;

            Title = pdfDocument.Info.Title;
            Author = pdfDocument.Info.Author;
            Subject = pdfDocument.Info.Subject;
            Keywords = pdfDocument.Info.Keywords;
            CreationDate = pdfDocument.Info.CreationDate;
            ModificationDate = pdfDocument.Info.ModificationDate;
            Creator = pdfDocument.Info.Creator;
            Producer = pdfDocument.Info.Producer;

            // Filename has no setter and depends on FullPath, so its change is announced here.
            NotifyPropertyChanged("Filename");

            pdfDocument.Dispose();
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
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public string Author
        {
            get
            {
                return _author;
            }
            set
            {
                _author = value;
                NotifyPropertyChanged("Author");
            }
        }

        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
                NotifyPropertyChanged("Subject");
            }
        }

        public string Keywords
        {
            get
            {
                return _keywords;
            }
            set
            {
                _keywords = value;
                NotifyPropertyChanged("Keywords");
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                _creationDate = value;
                NotifyPropertyChanged("CreationDate");
            }
        }

        public DateTime ModificationDate
        {
            get
            {
                return _modificationDate;
            }
            set
            {
                _modificationDate = value;
                NotifyPropertyChanged("ModificationDate");
            }
        }

        public string Creator
        {
            get
            {
                return _creator;
            }
            set
            {
                _creator = value;
                NotifyPropertyChanged("Creator");
            }
        }

        public string Producer
        {
            get
            {
                return _producer;
            }
            set
            {
                _producer = value;
                NotifyPropertyChanged("Producer");
            }
        }

        /// <summary>
        /// Copies only the metadata values. Path, passwords and selection stay unchanged.
        /// </summary>
        internal void UpdateFrom(Document document)
        {
            Title = document.Title;
            Author = document.Author;
            Subject = document.Subject;
            Keywords = document.Keywords;
            CreationDate = document.CreationDate;
            ModificationDate = document.ModificationDate;
            Creator = document.Creator;
            Producer = document.Producer;
            PageCount = document.PageCount;
        }
    }
}
