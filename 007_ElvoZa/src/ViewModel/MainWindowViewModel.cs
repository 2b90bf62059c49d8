/*
 * View model behind the main window of a batch editor for PDF metadata. Paths arrive from a file
 * dialog, a folder picker or the clipboard and all go through AddFilesOrDirectories and AddFile,
 * which reject duplicates, apply a file-count limit when IsCommercial is false, and open each file
 * through TryCreateNewDocument, asking for a password when the PDF reader refuses it. Process and
 * ProcessSelected write the enabled DocumentTemplate fields into each PDF, put the rewritten copy
 * under the original name and keep the earlier file in the temp folder so Undo can restore it.
 * Documents and Files are kept in step as the shared list state, and each document's undo path,
 * together with CanUndo, is the shared undo state. The template can also be filled from one
 * selected file, loaded from XML or saved to XML.
 */
using Hardcodet.Wpf.TaskbarNotification;
using ElvoZa.BL;
using ElvoZa.DI;
using ElvoZa.Misc;
using ImageToPDFLib.UI;
using ElvoZa.Model;
using ElvoZa.Resources;
using ElvoZa.Service;
using ImageToPDFLib.MVVM;
using ImageToPDFLib.ViewModel;
using Microsoft.Win32;
using Ninject;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace ElvoZa.ViewModel
{
    public class MainWindowViewModel : BaseViewModel
    {

        /// <summary>
        /// Sets up the empty lists and template, deletes leftover temp files and chooses the web
        /// and donate links by UI language before the window binds to any property.
        /// </summary>
        public MainWindowViewModel()
		{
            // Property injection runs first, so PasswordDialogService is already set before any
            // file is added and a password prompt may be needed.
            ServiceLocator.Kernel.Inject(this);

            // With this false, AddFile applies the Definitions.FreewareMaxFileCount limit to every
            // file it adds.
            IsCommercial = false;

            Documents = new ObservableCollection<Document>();
            Files = new HashSet<string>();
            DocumentTemplate = new DocumentTemplate();

            this.ListViewItemImageMargin = new Thickness(0);

            // Runs at every start-up, so undo copies from an earlier session are deleted here,
            // along with anything else left in that folder.
            ClearTempFiles();

            WebLink = "www.vendor-software.example";
            donateLink = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID";

            // Any language code that starts with "de", such as "de" or "de-AT", switches both
            // links to their German variants; every other language keeps the defaults.
            if (App.CurrentLanguage.StartsWith("de"))
            {
                WebLink = "www.vendor-de.example";
                donateLink = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_DE"; 
            }

            // No undo copies are tracked yet, so the Undo command starts disabled.
            CanUndo = false;
        }

        /// <summary>
        /// Filled by the Ninject kernel in the constructor; TryCreateNewDocument uses it to ask the
        /// user for a password.
        /// </summary>
        [Inject]
        public IPasswordDialogService PasswordDialogService { get; set; }

        /// <summary>
        /// Decides whether AddFile enforces the maximum file count. The constructor sets it to
        /// false.
        /// </summary>
        public bool IsCommercial { get; set; }

        /// <summary>
        /// Holds the values and per-field enable flags that ProcessDocument writes into each PDF.
        /// The metadata commands fill, clear, load and save it.
        /// </summary>
        public DocumentTemplate DocumentTemplate { get; set; }

        /// <summary>
        /// Empties the folder that holds undo copies. Only files directly in the folder are
        /// deleted, and subfolders are left as they are.
        /// </summary>
        public void ClearTempFiles()
        {
            string tempPath = PathHelper.GetTempPath();

            string[] allTempFiles = Directory.GetFiles(tempPath);

            foreach (var file in allTempFiles)
            {
                try
                {
                    // Resetting the attributes first lets read-only files be deleted, because
                    // File.Delete refuses a read-only file.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    // Each file that cannot be deleted gets its own message box, and the loop goes
                    // on with the next file.
                    MessageBox.Show(string.Format(Strings.ErrorWhileDeletingTempFiles, tempPath) + "\r\n\r\n" + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }





        private RelayCommand _commandDonate;
        private string donateLink;

        /// <summary>
        /// Every command property follows this pattern: the RelayCommand is built on first read and
        /// cached, so bindings always get the same instance, and its can-execute lambda reads the
        /// Can... property each time it is queried.
        /// </summary>
        public ICommand CommandDonate
        {
            get
            {
                if (_commandDonate == null)
                    _commandDonate = new RelayCommand(
                        param => this.Donate(),
                        param => this.CanDonate
                    );
                return _commandDonate;
            }
        }

        public bool CanDonate { get { return true; } }

        public string WebLink { get; set; }

        /// <summary>
        /// Opens the donate link chosen in the constructor through the shell, which normally hands
        /// it to the default browser.
        /// </summary>
        public void Donate()
        {
            System.Diagnostics.Process.Start(donateLink);
        }




        private RelayCommand _commandProcess;

        public ICommand CommandProcess
        {
            get
            {
                if (_commandProcess == null)
                    _commandProcess = new RelayCommand(
                        param => this.Process(),
                        param => this.CanProcess
                    );
                return _commandProcess;
            }
        }

        /// <summary>
        /// Runs the whole list. Each document is first given the template metadata, then
        /// search-and-replace if that is enabled, and every file that was written ends up in one
        /// balloon tip.
        /// </summary>
        private void Process()
        {
            if (CanProcess)
            {
                // Clears the undo copies from the previous run, so Undo only ever reverses the
                // most recent batch. The older copies stay on disk until ClearTempFiles runs.
                ResetUndoInformation();

                HashSet<string> modifiedFiles = new HashSet<string>();

                foreach (Document document in this.Documents)
                {
                    ProcessDocument(modifiedFiles, document);

                    // Search-and-replace runs after the metadata has been written and uses the
                    // same modifiedFiles set, so a file touched by either step is listed only
                    // once.
                    if (this.SearchAndReplaceIsEnabled)
                    {
                        SearchAndReplaceBL.SearchAndReplaceInDocument(modifiedFiles, document, this.SearchFor, this.ReplaceWith);
                    }
                }

                //Refresh values in list
                this.RefreshDocumentsInfo();

                // No balloon appears when nothing was written, for example when every document
                // failed and only error boxes were shown.
                if (modifiedFiles != null && modifiedFiles.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string itemStr in modifiedFiles)
                    {
                        sb.Append("- " + Path.GetFileName(itemStr) + "\r\n");
                    }

                    string info = Strings.DocumentsSuccessfullySaved + "\r\n" + sb.ToString();
                    UserInfoHelper.Instance.ShowBalloonTip(info, BalloonIcon.Info);
                }
            }
        }

        /// <summary>
        /// Writes the enabled template fields into one PDF and swaps the result in under the
        /// original path. Any exception from opening, editing or saving is caught at the end and
        /// reported, so one bad file never stops the batch.
        /// </summary>
        private void ProcessDocument(HashSet<string> modifiedFiles, Document document)
        {
            try
            {
                // The document is reopened from disk in modify mode, so the placeholders below
                // read the metadata as it is stored in the file now.
                PdfDocument pdfDoc = document.Open(PdfDocumentOpenMode.Modify);

                // The fields are set in a fixed order: Title, Author, Subject, Keywords, the two
                // dates, Creator and Producer. A template that uses the placeholder of a field set
                // earlier receives the new value, not the one from the file.
                if (this.DocumentTemplate.TitleIsEnabled)
                {
                    pdfDoc.Info.Title = SubstitutePlaceholders(this.DocumentTemplate.Title, document.Filename, pdfDoc);
                }

                if (this.DocumentTemplate.AuthorIsEnabled)
                {
                    pdfDoc.Info.Author = SubstitutePlaceholders(this.DocumentTemplate.Author, document.Filename, pdfDoc);
                }

                if (this.DocumentTemplate.SubjectIsEnabled)
                {
                    pdfDoc.Info.Subject = SubstitutePlaceholders(this.DocumentTemplate.Subject, document.Filename, pdfDoc);
                }

                if (this.DocumentTemplate.KeywordsIsEnabled)
                {
                    pdfDoc.Info.Keywords = SubstitutePlaceholders(this.DocumentTemplate.Keywords, document.Filename, pdfDoc);
                }

                if (this.DocumentTemplate.CreationDateIsEnabled)
                {
                    pdfDoc.Info.CreationDate = this.DocumentTemplate.CreationDate;
                }

                if (this.DocumentTemplate.ModificationDateIsEnabled)
                {
                    pdfDoc.Info.ModificationDate = this.DocumentTemplate.ModificationDate;
                }

                if (this.DocumentTemplate.CreatorIsEnabled)
                {
                    pdfDoc.Info.Creator = SubstitutePlaceholders(this.DocumentTemplate.Creator, document.Filename, pdfDoc);
                }

                if (this.DocumentTemplate.ProducerIsEnabled)
                {
                    // Producer is written as a raw entry in the info dictionary, through
                    // Elements.SetString under the /Producer key, and not through a typed property
                    // like the other text fields.
                    pdfDoc.Info.Elements.SetString("/Producer", SubstitutePlaceholders(this.DocumentTemplate.Producer, document.Filename, pdfDoc));
                }

                //Save file
                string tempFilename = Path.Combine(Path.GetDirectoryName(document.FullPath), Path.GetRandomFileName());

                //Add user password, if there is one
                if (document.Password != null)
                {
                    // Setting the user password that was used to open the file keeps the saved
                    // copy protected with the same password.
                    pdfDoc.SecuritySettings.UserPassword = document.Password;
                }

                // The edited PDF is saved under a random file name in the same folder as the
                // original. The original is left untouched until the two files are swapped below.
                pdfDoc.Save(tempFilename);
                pdfDoc.Close();
                pdfDoc.Dispose();

                // The swap only happens when the save really produced the temporary file.
                if (File.Exists(tempFilename))
                {
                    // The undo copy name is the base name plus the current tick count, which keeps
                    // copies of files with the same name apart. For example, Report.pdf at ticks
                    // 638400000000000000 becomes Report638400000000000000.pdf in the temp folder.
                    string undoFilename = Path.Combine(PathHelper.GetTempPath(), Path.GetFileNameWithoutExtension(document.FullPath) + DateTime.Now.Ticks.ToString() + ".pdf");
                    try
                    {
                        // The original is moved into the temp folder before the temp file takes
                        // its name, so the undo copy exists before the original path is reused.
                        File.Move(document.FullPath, undoFilename);
                        File.Move(tempFilename, document.FullPath);

                        //Save data for undo
                        document.UndoFilenameFullPath = undoFilename;
                        // CanUndo becomes true as soon as any one document in the batch has an
                        // undo copy.
                        CanUndo = true;

                        // Only a file whose swap succeeded is named in the success balloon.
                        if (!modifiedFiles.Contains(document.FullPath))
                            modifiedFiles.Add(document.FullPath);
                    }
                    catch (IOException)
                    {
                        // A failed swap puts the original back under its name and removes the
                        // edited copy, so the file stays as it was.
                        if (!File.Exists(document.FullPath) && File.Exists(undoFilename))
                            File.Move(undoFilename, document.FullPath);
                        // This runs after the original has been put back, so only the unused
                        // edited copy is deleted.
                        if (File.Exists(tempFilename))
                            File.Delete(tempFilename);
                        MessageBox.Show(string.Format(Strings.ErrorWhileProcessing, Path.GetFileName(document.FullPath)), Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures in opening, editing or saving. When it fires, no swap has
                // happened, and the file name is shown together with the exception text.
                MessageBox.Show(string.Format(Strings.ErrorWhileProcessingGeneral, Path.GetFileName(document.FullPath)) + "\r\n\r\n" + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Replaces each placeholder in the template text with a value from the file name, the
        /// current metadata of pdfDoc or the clock. For example, with the file name placeholder as
        /// the title template and the file C:\Docs\Invoice.pdf, the result is "Invoice", because
        /// the extension is removed.
        /// </summary>
        private string SubstitutePlaceholders(string templateString, string filename, PdfDocument pdfDoc)
        {
            string newString = templateString;

            newString = newString.Replace(Definitions.FilenamePlaceholder, Path.GetFileNameWithoutExtension(filename));
            // These values come from pdfDoc as ProcessDocument has changed it so far, so they
            // already include any fields set earlier in the same call.
            newString = newString.Replace(Definitions.TitlePlaceholder, pdfDoc.Info.Title);
            newString = newString.Replace(Definitions.AuthorPlaceholder, pdfDoc.Info.Author);
            newString = newString.Replace(Definitions.SubjectPlaceholder, pdfDoc.Info.Subject);
            newString = newString.Replace(Definitions.KeywordsPlaceholder, pdfDoc.Info.Keywords);
            newString = newString.Replace(Definitions.CreatorPlaceholder, pdfDoc.Info.Creator);
            newString = newString.Replace(Definitions.ProducerPlaceholder, pdfDoc.Info.Producer);

            // The short and long date forms use the current culture's formats. A long placeholder
            // is replaced separately from its short counterpart.
            newString = newString.Replace(Definitions.CreationDate, pdfDoc.Info.CreationDate.ToShortDateString());
            newString = newString.Replace(Definitions.CreationDateLong, pdfDoc.Info.CreationDate.ToLongDateString());
            newString = newString.Replace(Definitions.CurrentDate, DateTime.Now.ToShortDateString());
            newString = newString.Replace(Definitions.CurrentDateLong, DateTime.Now.ToLongDateString());
            newString = newString.Replace(Definitions.ModificationDate, pdfDoc.Info.ModificationDate.ToShortDateString());
            newString = newString.Replace(Definitions.ModificationDateLong, pdfDoc.Info.ModificationDate.ToLongDateString());

            return newString;
        }

        /// <summary>
        /// The Process command is enabled as soon as the list holds at least one document, even if
        /// none is selected.
        /// </summary>
        public bool CanProcess
        {
            get
            {
                return this.Documents != null && this.Documents.Count > 0;
            }
        }




        private RelayCommand _commandProcessSelected;

        public ICommand CommandProcessSelected
        {
            get
            {
                if (_commandProcessSelected == null)
                    _commandProcessSelected = new RelayCommand(
                        param => this.ProcessSelected(),
                        param => this.CanProcessSelected
                    );
                return _commandProcessSelected;
            }
        }

        /// <summary>
        /// Works like Process but handles only the documents marked IsSelected. The undo copies of
        /// the previous batch are cleared here too, including those of documents that are not
        /// selected now.
        /// </summary>
        private void ProcessSelected()
        {
            if (CanProcessSelected)
            {
                ResetUndoInformation();

                HashSet<string> modifiedFiles = new HashSet<string>();

                foreach (Document document in this.SelectedDocuments)
                {
                    ProcessDocument(modifiedFiles, document);

                    if (this.SearchAndReplaceIsEnabled)
                    {
                        SearchAndReplaceBL.SearchAndReplaceInDocument(modifiedFiles, document, this.SearchFor, this.ReplaceWith);
                    }
                }

                //Refresh values in list
                this.RefreshDocumentsInfo();

                if (modifiedFiles != null && modifiedFiles.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string itemStr in modifiedFiles)
                    {
                        sb.Append("- " + Path.GetFileName(itemStr) + "\r\n");
                    }

                    string info = Strings.DocumentsSuccessfullySaved + "\r\n" + sb.ToString();
                    UserInfoHelper.Instance.ShowBalloonTip(info, BalloonIcon.Info);
                }
            }
        }

        public bool CanProcessSelected
		{
			get
			{
                // SelectedDocuments is a query, so it is evaluated again here each time, and the
                // command follows the current IsSelected flags once ChangeIsSelectedProperty
                // raises its notification.
                return this.Documents != null && this.Documents.Count > 0 && this.SelectedDocuments.Count() > 0;
			}
		}

        /// <summary>
        /// All paths of PDF Files
        /// </summary>
        public HashSet<string> Files { get; private set; }




        private RelayCommand _commandAddFiles;

        public ICommand CommandAddFiles
        {
            get
            {
                if (_commandAddFiles == null)
                    _commandAddFiles = new RelayCommand(
                        param => this.AddFiles(),
                        param => this.CanAddFiles
                    );
                return _commandAddFiles;
            }
        }

        public bool CanAddFiles { get { return true; } }

        public void AddFiles()
        {
            if (CanAddFiles)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Multiselect = true;
                ofd.Filter = "PDF Files|*.pdf";

                bool? result = ofd.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    AddFilesOrDirectories(ofd.FileNames);
                }
            }
        }

        /// <summary>
        /// Accepts a mix of file and folder paths. A folder adds the PDFs directly inside it, not
        /// those in subfolders, and a path that is neither a file nor a folder is skipped without a
        /// message.
        /// </summary>
        public void AddFilesOrDirectories(string[] files)
        {
            foreach (string file in files)
            {
                // A plain file is passed to AddFile whatever its extension, so only the dialog
                // filters and the folder search limit the input to .pdf.
                if (File.Exists(file))
                {
                    if (!AddFile(file))
                        break;
                }
                else if (Directory.Exists(file))
                {
                    // Folders are expanded with the same top-level *.pdf search that OpenDirectory
                    // uses.
                    string[] containedFiles = Directory.GetFiles(file, "*.pdf", SearchOption.TopDirectoryOnly);
                    foreach (string containedFile in containedFiles)
                    {
                        // The break leaves only this folder's loop. The outer loop then goes on
                        // with the next path it was given.
                        if (!AddFile(containedFile))
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one file to the list
        /// 
        /// returns false, if we hit the max limit for the freeware
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private bool AddFile(string file)
        {
            // Only a Cancel in the limit prompt sets this to false. Duplicates, files that cannot
            // be opened and a cancelled password prompt all return true, so the caller keeps
            // adding.
            bool result = true;

            try
            {
                // Duplicate detection compares the exact path string with the default
                // case-sensitive comparer. A duplicate is reported in a balloon tip and not added
                // again.
                if (Files.Contains(file))
                {
                    //Notify user
                    UserInfoHelper.Instance.ShowBalloonTip(string.Format(Strings.FileAlreadyInList, file), BalloonIcon.Info);
                }
                else if (!this.IsCommercial && Files.Count >= Definitions.FreewareMaxFileCount)
                {
                    // Once the limit is reached, every further file brings up this prompt. Yes
                    // opens the purchase page and No goes on, and in both cases the file is not
                    // added. Cancel makes the caller stop, and again the file is not added.
                    var messageBoxResult = MessageBox.Show(Strings.FreewareMaxFileCountHint, Strings.Information, MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        BuyNow();
                    }
                    else if (messageBoxResult == MessageBoxResult.Cancel)
                    {
                        result = false;
                    }
                }
                else
                {
                    // Returns null when the user cancels the password prompt. In that case the
                    // file is added to neither list and no error is shown.
                    Document doc = TryCreateNewDocument(file);

                    if (doc != null)
                    {
                        Documents.Add(doc);
                        Files.Add(file);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(string.Format(Strings.ErrorWhileReadingFile, Path.GetFileName(file)), Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            return result;
        }

        /// <summary>
        /// Opens a file as a Document. When the PDF reader throws its own exception, the user is
        /// asked for a password and the method calls itself with the answer, which repeats the
        /// prompt until the file opens or the user cancels. Any other exception is passed on to
        /// AddFile.
        /// </summary>
        private Document TryCreateNewDocument(string file, string password = null, IPasswordDialogService passwordDialogService = null)
        {
            Document doc = null;
            try
            {
                // On the first call passwordDialogService is null. The retry also passes null,
                // because the password now comes from the prompt below.
                doc = new Document(file, password, passwordDialogService);
            }
            catch (Exception ex)
            {
                // Password errors are the PDF reader's own exceptions (a password is required or
                // the one given is wrong).
                if (ex is PdfSharp.Pdf.IO.PdfReaderException)
                {
                    // The injected PasswordDialogService property is used here, not the parameter,
                    // so prompting works even though both calls pass null.
                    string passwordUser = this.PasswordDialogService.ShowPasswordDialog(Path.GetFileName(file));
                    if (passwordUser != null)
                    {
                        // A wrong password raises the same exception again, which leads straight
                        // back to this prompt.
                        doc = TryCreateNewDocument(file, passwordUser, null);
                    }
                }
                else
                    throw ex;
            }
            return doc;
        }

        /// <summary>
        /// The list the window binds to. It changes in step with Files, the path set used to find
        /// duplicates and to count files against the limit.
        /// </summary>
        public ObservableCollection<Document> Documents { get; set; }




        /// <summary>
        /// Raises the change notification for CanPaste, because the clipboard gives no notice of
        /// its own when its content changes.
        /// </summary>
        public void RefreshCanPaste()
        {
            NotifyPropertyChanged("CanPaste");
        }

        private RelayCommand _commandPaste;

        public ICommand CommandPaste
        {
            get
            {
                if (_commandPaste == null)
                    _commandPaste = new RelayCommand(
                        param => this.Paste(),
                        param => this.CanPaste
                    );
                return _commandPaste;
            }
        }

        /// <summary>
        /// Enabled only when the clipboard holds a list of dropped files. Any exception while the
        /// clipboard is queried counts as no such list.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                bool result = false;
                try
                {
                    result = Clipboard.ContainsFileDropList();
                }
                catch (Exception)
                { }
                return result;
            }
        }

        public void Paste()
        {
            try
            {
                // The clipboard is checked again because its content may have changed since the
                // command state was last evaluated.
                if (CanPaste && Clipboard.ContainsFileDropList())
                {
                    string[] files = (string[])Clipboard.GetData(DataFormats.FileDrop);
                    AddFilesOrDirectories(files);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Strings.ErrorOccured + ": " + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }




        private RelayCommand _commandOpenDirectory;

        public ICommand CommandOpenDirectory
        {
            get
            {
                if (_commandOpenDirectory == null)
                    _commandOpenDirectory = new RelayCommand(
                        param => this.OpenDirectory(),
                        param => this.CanOpenDirectory
                    );
                return _commandOpenDirectory;
            }
        }

        public bool CanOpenDirectory { get { return true; } }

        /// <summary>
        /// Shows a folder picker that starts at the desktop and adds the PDFs found directly in the
        /// chosen folder, with the same duplicate and limit rules as every other way of adding
        /// files.
        /// </summary>
        public void OpenDirectory()
        {
            try
            {
                WinForms.FolderBrowserDialog fbd = new WinForms.FolderBrowserDialog();
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                fbd.Description = "";

                WinForms.DialogResult dr = fbd.ShowDialog();

                if (dr == WinForms.DialogResult.OK)
                {
                    string selectedPath = fbd.SelectedPath;

                    // The result holds only file paths, so AddFilesOrDirectories treats each one
                    // as a single file.
                    string[] allPdfFiles = Directory.GetFiles(selectedPath, "*.pdf", SearchOption.TopDirectoryOnly);

                    AddFilesOrDirectories(allPdfFiles);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Strings.ErrorOccured + ": " + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }




        private RelayCommand _commandUseMetadataFromSelectedFile;

        public ICommand CommandUseMetadataFromSelectedFile
        {
            get
            {
                if (_commandUseMetadataFromSelectedFile == null)
                    _commandUseMetadataFromSelectedFile = new RelayCommand(
                        param => this.UseMetadataFromSelectedFile(),
                        param => this.CanUseMetadataFromSelectedFile
                    );
                return _commandUseMetadataFromSelectedFile;
            }
        }

        /// <summary>
        /// Copies the metadata of the one selected document into the template. The can-execute rule
        /// guarantees exactly one selection, so First() always has an element.
        /// </summary>
        private void UseMetadataFromSelectedFile()
        {
            if (CanUseMetadataFromSelectedFile)
            {
                Document sourceDoc = this.SelectedDocuments.First();

                this.DocumentTemplate.UpdateFrom(sourceDoc);
            }
        }

        /// <summary>
        /// True only when exactly one document is selected. Two or more selections leave the
        /// command disabled, because no single source file could be chosen.
        /// </summary>
        public bool CanUseMetadataFromSelectedFile
        {
            get
            {
                bool result = false;
                if (Documents != null && Documents.Count > 0)
                {
                    result = this.SelectedDocuments.Count() == 1;
                }
                return result;
            }
        }





        private RelayCommand _commandClearMetadata;

        public ICommand CommandClearMetadata
        {
            get
            {
                if (_commandClearMetadata == null)
                    _commandClearMetadata = new RelayCommand(
                        param => this.ClearMetadata(),
                        param => this.CanClearMetadata
                    );
                return _commandClearMetadata;
            }
        }

        /// <summary>
        /// Empties the template through DocumentTemplate.Clear. Files that have already been
        /// processed are not affected.
        /// </summary>
        private void ClearMetadata()
        {
            this.DocumentTemplate.Clear();
        }

        public bool CanClearMetadata { get { return true; } }




        private RelayCommand _commandLoadMetadata;

        public ICommand CommandLoadMetadata
        {
            get
            {
                if (_commandLoadMetadata == null)
                    _commandLoadMetadata = new RelayCommand(
                        param => this.LoadMetadata(),
                        param => this.CanLoadMetadata
                    );
                return _commandLoadMetadata;
            }
        }

        /// <summary>
        /// Reads a DocumentTemplate from an XML file and copies its values into the existing
        /// template object, so the bindings to DocumentTemplate stay in place.
        /// </summary>
        private void LoadMetadata()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.AddExtension = true;
            ofd.DefaultExt = "xml";
            ofd.Filter = Strings.MetadataFiles + "|*.xml";

            bool? result = ofd.ShowDialog();
            if (result.HasValue)
            {
                if (result.HasValue && result.Value == true)
                {
                    System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(DocumentTemplate));

                    // The template XML is read with DTDs prohibited and no resolver, so a loaded
                    // file cannot pull in external entities. A file that cannot be opened or read
                    // is reported and the template is kept.
                    try
                    {
                        using (var file = new System.IO.FileStream(ofd.FileName, FileMode.Open))
                        using (var xmlReader = System.Xml.XmlReader.Create(file, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            // The values are copied into the current template, not assigned by
                            // replacing it. Replacing the object would leave the bindings attached
                            // to the old one.
                            DocumentTemplate loadedMetadata = (DocumentTemplate)reader.Deserialize(xmlReader);
                            this.DocumentTemplate.UpdateFrom(loadedMetadata);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Strings.ErrorWhileReadingFile, Path.GetFileName(ofd.FileName)) + "\r\n\r\n" + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        public bool CanLoadMetadata { get { return true; } }





        private RelayCommand _commandSaveMetadata;

        public ICommand CommandSaveMetadata
        {
            get
            {
                if (_commandSaveMetadata == null)
                    _commandSaveMetadata = new RelayCommand(
                        param => this.AskSaveMetadata(),
                        param => this.CanSaveMetadata
                    );
                return _commandSaveMetadata;
            }
        }

        /// <summary>
        /// Asks for a target file and passes the current template to MetadataBL.SaveMetadata. A
        /// cancelled dialog writes nothing.
        /// </summary>
        private void AskSaveMetadata()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.AddExtension = true;
            sfd.DefaultExt = "xml";
            sfd.Filter = Strings.MetadataFiles + "|*.xml";

            bool? result = sfd.ShowDialog();
            if (result.HasValue)
            {
                if (result.HasValue && result.Value == true)
                {
                    MetadataBL.SaveMetadata(sfd.FileName, this.DocumentTemplate);
                }
            }
        }

        public bool CanSaveMetadata { get { return true; } }




        private RelayCommand _commandRemoveSelectedFiles;

        public ICommand CommandRemoveSelectedFiles
        {
            get
            {
                if (_commandRemoveSelectedFiles == null)
                    _commandRemoveSelectedFiles = new RelayCommand(
                        param => this.RemoveSelectedFiles(),
                        param => this.CanRemoveSelectedFiles
                    );
                return _commandRemoveSelectedFiles;
            }
        }

        /// <summary>
        /// Removes every selected document from both lists. Files on disk are not touched.
        /// </summary>
        public void RemoveSelectedFiles()
        {
            if (CanRemoveSelectedFiles)
            {
                // The selection is copied into a list first because SelectedDocuments is a lazy
                // query over Documents, and removing from Documents while that query is being
                // enumerated would throw.
                List<Document> listDocumentsToDelete = new List<Document>();

                foreach (Document doc in this.SelectedDocuments)
                {
                    listDocumentsToDelete.Add(doc);
                }

                foreach (var docToDelete in listDocumentsToDelete)
                {
                    // Matching uses reference equality, so exactly the Document objects that were
                    // selected are removed.
                    IEnumerable<Document> docs = this.Documents.Where(doc => docToDelete == doc);
                    if (docs.Count() > 0)
                    {
                        this.RemoveDocument(docs.First());
                    }
                }
            }
        }

        /// <summary>
        /// Keeps Files in step with Documents. The path entry is removed only when
        /// document.FullPath matches the string the file was added under.
        /// </summary>
        private void RemoveDocument(Document document)
        {
            if (this.Files.Contains(document.FullPath))
                this.Files.Remove(document.FullPath);
            this.Documents.Remove(document);
        }

        public bool CanRemoveSelectedFiles
        {
            get
            {
                bool result = false;
                if (Documents != null && Documents.Count > 0)
                {
                    result = this.SelectedDocuments.Count() > 0;
                }
                return result;
            }
        }






        private RelayCommand _commandRemoveAllFiles;

        public ICommand CommandRemoveAllFiles
        {
            get
            {
                if (_commandRemoveAllFiles == null)
                    _commandRemoveAllFiles = new RelayCommand(
                        param => this.RemoveAllFiles(),
                        param => this.CanRemoveAllFiles
                    );
                return _commandRemoveAllFiles;
            }
        }

        /// <summary>
        /// Clears both lists together, so the duplicate check and the file count start again from
        /// zero.
        /// </summary>
        private void RemoveAllFiles()
        {
            if (CanRemoveAllFiles)
            {
                this.Files.Clear();
                this.Documents.Clear();
            }
        }

        public bool CanRemoveAllFiles
        {
            get
            {
                return this.Documents != null && this.Documents.Count > 0;
            }
        }




        /// <summary>
        /// A deferred query. Every read filters Documents again by the current IsSelected flags and
        /// does not return a snapshot.
        /// </summary>
        public IEnumerable<Document> SelectedDocuments
        {
            get
            {
                return from doc in this.Documents
                       where doc.IsSelected
                       select doc;
            }
        }

        /// <summary>
        /// Asks each document to reload its information after files have been changed on disk by
        /// Process, ProcessSelected or Undo.
        /// </summary>
        public void RefreshDocumentsInfo()
        {
            foreach (Document doc in this.Documents)
            {
                doc.RefreshDocInfo();
            }
        }

        /// <summary>
        /// Called with an item from the list view. It sets IsSelected on the matching document and
        /// then raises the notifications for the properties that depend on the selection, because
        /// those are computed and raise nothing on their own.
        /// </summary>
        internal void ChangeIsSelectedProperty(object item, bool isSelected)
        {
            var document = item as Document;
            if (document != null)
            {
                var result = from doc in this.Documents
                             where doc == document
                             select doc;

                if (result.Count() > 0)
                {
                    result.First().IsSelected = isSelected;
                }
            }
            // These notifications are raised even when the item is not a Document, so the bound
            // state is refreshed either way.
            this.NotifyPropertyChanged("SelectedDocuments");
            this.NotifyPropertyChanged("CanRemoveSelectedFiles");
            this.NotifyPropertyChanged("CanProcessSelected");
        }




        private bool _searchAndReplaceIsEnabled;
        private string _searchFor;
        private string _replaceWith;

        /// <summary>
        /// The notification is raised only when the value actually changes. Process and
        /// ProcessSelected read this flag to decide whether to call SearchAndReplaceBL.
        /// </summary>
        public bool SearchAndReplaceIsEnabled
        {
            get { return _searchAndReplaceIsEnabled; }
            set
            {
                if (value != _searchAndReplaceIsEnabled)
                {
                    _searchAndReplaceIsEnabled = value;
                    NotifyPropertyChanged("SearchAndReplaceIsEnabled");
                }
            }
        }

        /// <summary>
        /// Requires the feature to be enabled, a search text that is not empty and at least one
        /// document in the list.
        /// </summary>
        public bool CanSearchAndReplace
        {
            get
            {
                return this.SearchAndReplaceIsEnabled && !string.IsNullOrEmpty(this.SearchFor) && this.Documents != null && this.Documents.Count > 0;
            }
        }

        /// <summary>
        /// Unlike SearchAndReplaceIsEnabled, this raises a notification on every set, even when the
        /// value is unchanged.
        /// </summary>
        public string SearchFor
        {
            get { return _searchFor; }
            set
            {
                _searchFor = value;
                NotifyPropertyChanged("SearchFor");
            }
        }

        public string ReplaceWith
        {
            get { return _replaceWith; }
            set
            {
                _replaceWith = value;
                NotifyPropertyChanged("ReplaceWith");
            }
        }



        /// <summary>
        /// Opens each selected PDF through the shell with the program associated with the file. A
        /// file that fails to open gets its own error box, and the loop goes on.
        /// </summary>
        internal void OpenSelectedFiles()
        {
            foreach (Document doc in this.SelectedDocuments)
            {
                try
                {
                    System.Diagnostics.Process.Start(doc.FullPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(Strings.ErrorOpeningFileInReader, doc.Filename) + "\r\n\r\n" + ex.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Clears IsSelected on every document. Selection-dependent notifications are not raised
        /// here.
        /// </summary>
        internal void DeselectAll()
        {
            foreach (var doc in this.Documents)
            {
                doc.IsSelected = false;
            }
        }

        /// <summary>
        /// Opens the purchase page through the shell. AddFile calls this when the user answers Yes
        /// in the file-limit prompt.
        /// </summary>
        internal void BuyNow()
        {
            System.Diagnostics.Process.Start("https://www.regnow.com/checkout/cart/add/YOUR_PRODUCT_ID");
        }


        private Thickness _listViewItemImageMargin;

        /// <summary>
        /// The margin of the item image in the list view. The constructor sets it to zero, and a
        /// notification is raised only when the value changes.
        /// </summary>
        public Thickness ListViewItemImageMargin
        {
            get { return _listViewItemImageMargin; }
            set
            {
                if (value != _listViewItemImageMargin)
                {
                    _listViewItemImageMargin = value;
                    NotifyPropertyChanged("ListViewItemImageMargin");
                }
            }
        }





        private RelayCommand _commandUndo;

        public ICommand CommandUndo
        {
            get
            {
                if (_commandUndo == null)
                    _commandUndo = new RelayCommand(
                        param => this.Undo(),
                        param => this.CanUndo
                    );
                return _commandUndo;
            }
        }

        /// <summary>
        /// Reverses the last batch. For each document that still has an undo copy, the edited file
        /// is deleted and the copy is moved back under the original name.
        /// </summary>
        public void Undo()
        {
            if (CanUndo)
            {
                //Delete tempfile and move undo file to origin
                bool undoSuccessful = true;

                foreach (var doc in this.Documents)
                {
                    // Documents without an undo path, or whose undo copy or current file no longer
                    // exists, are skipped without a message and do not count as a failure.
                    if (doc.UndoFilenameFullPath != null && File.Exists(doc.UndoFilenameFullPath) && File.Exists(doc.FullPath))
                    {
                        try
                        {
                            // The edited file has to be removed first, because File.Move does not
                            // overwrite an existing target.
                            File.Delete(doc.FullPath);
                            File.Move(doc.UndoFilenameFullPath, doc.FullPath);

                            doc.UndoFilenameFullPath = null;
                        }
                        catch (IOException)
                        {
                            // A failed document keeps its undo path. Documents that were restored
                            // already had their path cleared above, so a second Undo only tries
                            // the failed ones again.
                            undoSuccessful = false;
                            MessageBox.Show(string.Format(Strings.ErrorWhileProcessing, Path.GetFileName(doc.FullPath)), Strings.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }

                //Refresh values in list
                this.RefreshDocumentsInfo();

                // After a partial failure CanUndo stays true and the remaining undo paths are
                // kept, so the command remains available for another attempt.
                if (undoSuccessful)
                {
                    this.ResetUndoInformation();
                }
            }
        }

        private bool _canUndo;

        /// <summary>
        /// Backs the Undo command's can-execute check. ProcessDocument sets it after each
        /// successful swap, and ResetUndoInformation clears it. The notification is raised only
        /// when the value changes.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return _canUndo;
            }
            set
            {
                if (value != _canUndo)
                {
                    _canUndo = value;
                    NotifyPropertyChanged("CanUndo");
                }
            }
        }

        /// <summary>
        /// Stops tracking undo copies by clearing each document's path and disabling Undo. The
        /// copies themselves stay in the temp folder until ClearTempFiles deletes them.
        /// </summary>
        private void ResetUndoInformation()
        {
            foreach (var doc in this.Documents)
            {
                doc.UndoFilenameFullPath = null;
            }

            CanUndo = false;
        }
    }
}
