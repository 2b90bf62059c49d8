/*
 * Holds the PDF document metadata as a PdfDocumentInfo for binding. It offers three commands:
 * clear the metadata, load it from an XML file the user picks, and save it to one. Each command is
 * created on first access and cached, and none is ever disabled. Loading replaces the whole
 * object, which raises a change notification, while clearing empties the existing object in place.
 * A separate enabled flag raises its notification only when its value really changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ImageToPDFLib.ViewModel;
using ImageToPDFLib.MVVM;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ImageToPDFLib.Model;
using ImageToPDFLib;

namespace PdfSplitAndMergeWPF.ViewModel
{
    public class MetadataViewModel : BaseViewModel
    {

        private RelayCommand _commandClearMetadata;
        public ICommand CommandClearMetadata
        {
            get
            {
                // The ?? operator builds the command once and then returns the same instance; its
                // CanExecute reads CanClearMetadata.
                return _commandClearMetadata ?? (_commandClearMetadata = new RelayCommand(param => ClearMetadata(), param => CanClearMetadata));
            }
        }

        private void ClearMetadata()
        {
            // Clears the current object in place rather than replacing it; its own property
            // notifications empty the bound fields.
            PdfDocumentInfo.Clear();
        }
        /// <summary>
        /// Always true, so the clear command is never disabled.
        /// </summary>
        public bool CanClearMetadata { get { return true; } }

        private RelayCommand _commandLoadMetadata;
        public ICommand CommandLoadMetadata
        {
            get
            {
                return _commandLoadMetadata ?? (_commandLoadMetadata = new RelayCommand(param => LoadMetadata(), param => CanLoadMetadata));
            }
        }

        private void LoadMetadata()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.AddExtension = true;
            openFileDialog1.DefaultExt = "xml";
            openFileDialog1.Filter = Resources.Strings.MetadataFiles + "|*.xml";            
            
            // ShowDialog returns a nullable bool. Only an explicit true (the user confirmed a
            // file) continues; cancel does nothing.
            bool? showDialog = openFileDialog1.ShowDialog();
            if (showDialog.HasValue && showDialog.Value)
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(PdfDocumentInfo));
                // The stream is opened inside the try block, so a file that cannot be opened is
                // reported by the handler below as well.
                try
                {
                    using (FileStream fileStream = new FileStream(openFileDialog1.FileName, FileMode.Open))
                    {
                        // With DTD processing prohibited, a file that contains a DTD throws an
                        // XmlException, which the catch below reports. A null resolver means no
                        // external resources are fetched.
                        XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
                        {
                            // A successful load replaces the instance through the setter, so
                            // bindings switch to the new object. If anything throws, the previous
                            // metadata stays in place.
                            this.PdfDocumentInfo = (PdfDocumentInfo)deserializer.Deserialize(xmlReader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message goes to the log at error level and the stack trace at debug
                    // level, and then the user sees a localized error box.
                    NLogger.Instance.Log(Resources.Strings.ErrorWhileOpeningMetadataFile + ", Exception: " + ex.Message, LogType.ERROR);
                    NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                    MessageBox.Show(Resources.Strings.ErrorWhileOpeningMetadataFile, Resources.Strings.Error,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Always true, so loading is always offered.
        /// </summary>
        public bool CanLoadMetadata { get { return true; } }

        private RelayCommand _commandSaveMetadata;
        public ICommand CommandSaveMetadata
        {
            get
            {
                // Created lazily and cached like the other commands.
                return _commandSaveMetadata ?? (_commandSaveMetadata = new RelayCommand(param => AskSaveMetadata(), param => CanSaveMetadata));
            }
        }

        private void AskSaveMetadata()
        {
            var saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.DefaultExt = "xml";
            saveFileDialog1.Filter = Resources.Strings.MetadataFiles + "|*.xml";

            bool? showDialog = saveFileDialog1.ShowDialog();
            // Only a confirmed dialog leads to writing.
            if (showDialog.HasValue && showDialog.Value)
            {
                var fileName = saveFileDialog1.FileName;
                XmlSerializer serializer = new XmlSerializer(typeof(PdfDocumentInfo));
                // FileMode.Create creates the file, or truncates an existing file of that name
                // before the serializer writes into it.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    serializer.Serialize(fileStream, PdfDocumentInfo);
                }
            }
        }
        /// <summary>
        /// Always true, so saving is always offered.
        /// </summary>
        public bool CanSaveMetadata { get { return true; } }

        private bool _metadataIsEnabled;
        /// <summary>
        /// Getter/Setter for the Enabled property.
        /// </summary>
        public bool MetadataIsEnabled
        {
            get { return _metadataIsEnabled; }
            set
            {
                // Notifies only on a real change, so setting the same value raises no event.
                if (value != _metadataIsEnabled)
                {
                    _metadataIsEnabled = value;
                    NotifyPropertyChanged("MetadataIsEnabled");
                }
            }
        }

        public MetadataViewModel()
        {
            // Starting with an empty object gives clear and save an instance to work on before any
            // file is loaded.
            this.PdfDocumentInfo = new PdfDocumentInfo();
        }

        private PdfDocumentInfo _pdfDocumentInfo;
        /// <summary>
        /// The PdfDocumentInfo property holds the metadata of the pdf document.
        /// </summary>
        public PdfDocumentInfo PdfDocumentInfo
        {
            get { return _pdfDocumentInfo; }
            set 
            { 
                // Unlike MetadataIsEnabled, this setter notifies on every assignment, even of the
                // same reference.
                _pdfDocumentInfo = value;
                base.NotifyPropertyChanged("PdfDocumentInfo");
            }
        }

    }
}
