using ImageToPDFLib.ViewModel;
using System;
using System.Xml.Serialization;

namespace ElvoZa.Model
{
    /// <summary>
    /// Template saved through XmlSerializer; each *IsEnabled flag chooses whether the matching
    /// field is applied to target documents.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Document))]
    public class DocumentTemplate : Document
    {
        private bool _titleIsEnabled = false;
        private bool _authorIsEnabled = false;
        private bool _subjectIsEnabled = false;
        private bool _keywordsIsEnabled = false;
        private bool _creationDateIsEnabled = false;
        private bool _modificationDateIsEnabled = false;
        private bool _creatorIsEnabled = false;
        private bool _producerIsEnabled = false;

        /// <summary>
        /// Hungarian comment: needed because Ninject is not clever enough to use a constructor with
        /// optional parameters.
        /// </summary>
        public DocumentTemplate()
        {
            //ez kell mert az Ninject nem olyan intelligens h opcionális konstruktorral is tudja használni 
        }

        public bool TitleIsEnabled
        {
            get
            {
                return _titleIsEnabled;
            }
            set
            {
                if (value != _titleIsEnabled)
                {
                    _titleIsEnabled = value;
                    NotifyPropertyChanged("TitleIsEnabled");
                    // AllMetadataIsEnabled is computed from all eight flags, so each flag change
                    // must also announce it.
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool AuthorIsEnabled
        {
            get
            {
                return _authorIsEnabled;
            }
            set
            {
                if (value != _authorIsEnabled)
                {
                    _authorIsEnabled = value;
                    NotifyPropertyChanged("AuthorIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool SubjectIsEnabled
        {
            get
            {
                return _subjectIsEnabled;
            }
            set
            {
                if (value != _subjectIsEnabled)
                {
                    _subjectIsEnabled = value;
                    NotifyPropertyChanged("SubjectIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool KeywordsIsEnabled
        {
            get
            {
                return _keywordsIsEnabled;
            }
            set
            {
                if (value != _keywordsIsEnabled)
                {
                    _keywordsIsEnabled = value;
                    NotifyPropertyChanged("KeywordsIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool CreationDateIsEnabled
        {
            get
            {
                return _creationDateIsEnabled;
            }
            set
            {
                if (value != _creationDateIsEnabled)
                {
                    _creationDateIsEnabled = value;
                    NotifyPropertyChanged("CreationDateIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool ModificationDateIsEnabled
        {
            get
            {
                return _modificationDateIsEnabled;
            }
            set
            {
                if (value != _modificationDateIsEnabled)
                {
                    _modificationDateIsEnabled = value;
                    NotifyPropertyChanged("ModificationDateIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool CreatorIsEnabled
        {
            get
            {
                return _creatorIsEnabled;
            }
            set
            {
                if (value != _creatorIsEnabled)
                {
                    _creatorIsEnabled = value;
                    NotifyPropertyChanged("CreatorIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        public bool ProducerIsEnabled
        {
            get
            {
                return _producerIsEnabled;
            }
            set
            {
                if (value != _producerIsEnabled)
                {
                    _producerIsEnabled = value;
                    NotifyPropertyChanged("ProducerIsEnabled");
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        /// <summary>
        /// Excluded from XML because it is derived; serializing it would make its setter overwrite
        /// the individually stored flags on load.
        /// </summary>
        [XmlIgnore]
        public bool AllMetadataIsEnabled
        {
            get
            {
                bool allMetadataIsEnabled = false;

                // True only when all eight flags are set, including Creator and Producer, which
                // have no value fields here.
                if (AuthorIsEnabled
                    && CreatorIsEnabled
                    && KeywordsIsEnabled
                    && CreationDateIsEnabled
                    && ModificationDateIsEnabled
                    && ProducerIsEnabled
                    && SubjectIsEnabled
                    && TitleIsEnabled)
                {
                    allMetadataIsEnabled = true;
                }
                return allMetadataIsEnabled;
            }

            set
            {
                // Writes the backing fields directly to avoid eight separate notification bursts,
                // then raises every change once below.
                if (value)
                {
                    _authorIsEnabled = _creatorIsEnabled = _keywordsIsEnabled = _producerIsEnabled = _subjectIsEnabled = _titleIsEnabled = _creationDateIsEnabled = _modificationDateIsEnabled = true;
                }
                else if (!value)
                {
                    _authorIsEnabled = _creatorIsEnabled = _keywordsIsEnabled = _producerIsEnabled = _subjectIsEnabled = _titleIsEnabled = _creationDateIsEnabled = _modificationDateIsEnabled = false;
                }

                NotifyPropertyChanged("AuthorIsEnabled");
                NotifyPropertyChanged("CreatorIsEnabled");
                NotifyPropertyChanged("KeywordsIsEnabled");
                NotifyPropertyChanged("ProducerIsEnabled");
                NotifyPropertyChanged("SubjectIsEnabled");
                NotifyPropertyChanged("TitleIsEnabled");
                NotifyPropertyChanged("ModificationDateIsEnabled");
                NotifyPropertyChanged("CreationDateIsEnabled");
                NotifyPropertyChanged("AllMetadataIsEnabled");
            }
        }

        /// <summary>
        /// Hides rather than overrides the base Clear, so a call through a Document reference does
        /// not reset the flags.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            AllMetadataIsEnabled = false;
        }

        /// <summary>
        /// Flags go through the setters, so each real change notifies the UI and updates
        /// AllMetadataIsEnabled.
        /// </summary>
        internal void UpdateFrom(DocumentTemplate newDocumentTemplate)
        {
            base.UpdateFrom(newDocumentTemplate);
            this.TitleIsEnabled = newDocumentTemplate.TitleIsEnabled;
            this.AuthorIsEnabled = newDocumentTemplate.AuthorIsEnabled;
            this.SubjectIsEnabled = newDocumentTemplate.SubjectIsEnabled;
            this.KeywordsIsEnabled = newDocumentTemplate.KeywordsIsEnabled;
            this.CreationDateIsEnabled = newDocumentTemplate.CreationDateIsEnabled;
            this.ModificationDateIsEnabled = newDocumentTemplate.ModificationDateIsEnabled;
            this.CreatorIsEnabled = newDocumentTemplate.CreatorIsEnabled;
            this.ProducerIsEnabled = newDocumentTemplate.ProducerIsEnabled;
        }
    }
}
