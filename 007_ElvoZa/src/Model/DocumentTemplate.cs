/*
 * Extends Document with one enabled flag per metadata field and is the type MetadataBL writes to
 * XML. Each flag setter raises its own change notice and also one for AllMetadataIsEnabled. That
 * property's getter is true only when all eight flags are set, and its setter writes all eight
 * backing fields at once and then raises a notice for each. Clear and UpdateFrom first run the
 * base versions for the field values and then handle the flags.
 */
using System;
using System.Xml.Serialization;

namespace ElvoZa.Model
{
    [Serializable]
    [XmlInclude(typeof(Document))]
    public class DocumentTemplate : Document
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one runs Document's, which
        /// calls Document.Clear rather than the hiding Clear here because that method is not
        /// virtual, so fields start empty and the flags stay at their default false.
        /// </summary>
        public DocumentTemplate() { }

        private bool _titleIsEnabled;
        public bool TitleIsEnabled
        {
            get
            {
                return _titleIsEnabled;
            }
            set
            {
                // The equality check suppresses notices when the value is unchanged, so UpdateFrom
                // copying an equal flag raises nothing.
                if (value != _titleIsEnabled)
                {
                    _titleIsEnabled = value;
                    NotifyPropertyChanged("TitleIsEnabled");
                    // AllMetadataIsEnabled depends on all eight flags, so any single change must
                    // refresh it too.
                    NotifyPropertyChanged("AllMetadataIsEnabled");
                }
            }
        }

        private bool _authorIsEnabled;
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

        private bool _subjectIsEnabled;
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

        private bool _keywordsIsEnabled;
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

        private bool _creationDateIsEnabled;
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

        private bool _modificationDateIsEnabled;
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

        private bool _creatorIsEnabled;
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

        private bool _producerIsEnabled;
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
        /// The value is derived from the eight flags, so it is left out of the XML; the flags
        /// themselves are serialized.
        /// </summary>
        [XmlIgnore]
        public bool AllMetadataIsEnabled
        {
            get
            {
                return AuthorIsEnabled && CreatorIsEnabled && KeywordsIsEnabled && CreationDateIsEnabled && ModificationDateIsEnabled && ProducerIsEnabled && SubjectIsEnabled && TitleIsEnabled;
            }
            set
            {
                if (value)
                {
                    // Writing the backing fields skips the per-flag setters, so each notice below
                    // fires once instead of every setter also raising AllMetadataIsEnabled.
                    _authorIsEnabled = _creatorIsEnabled = _keywordsIsEnabled = _producerIsEnabled = _subjectIsEnabled = _titleIsEnabled = _creationDateIsEnabled = _modificationDateIsEnabled = true;
                }
                else if (!value)
                {
                    _authorIsEnabled = _creatorIsEnabled = _keywordsIsEnabled = _producerIsEnabled = _subjectIsEnabled = _titleIsEnabled = _creationDateIsEnabled = _modificationDateIsEnabled = false;
                }
                // These notices are raised even when no flag changed, unlike the individual
                // setters.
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
        /// Hides Document.Clear rather than overriding it, so a call through a Document reference
        /// clears the field values but leaves the flags as they are.
        /// </summary>
        new public void Clear()
        {
            base.Clear();
            AllMetadataIsEnabled = false;
        }

        /// <summary>
        /// The base copy covers the field values and PageCount; each flag then goes through its
        /// setter, so only the flags that change send notices.
        /// </summary>
        internal void UpdateFrom(DocumentTemplate newDocumentTemplate)
        {
            base.UpdateFrom(newDocumentTemplate);
            TitleIsEnabled = newDocumentTemplate.TitleIsEnabled;
            AuthorIsEnabled = newDocumentTemplate.AuthorIsEnabled;
            SubjectIsEnabled = newDocumentTemplate.SubjectIsEnabled;
            KeywordsIsEnabled = newDocumentTemplate.KeywordsIsEnabled;
            CreationDateIsEnabled = newDocumentTemplate.CreationDateIsEnabled;
            ModificationDateIsEnabled = newDocumentTemplate.ModificationDateIsEnabled;
            CreatorIsEnabled = newDocumentTemplate.CreatorIsEnabled;
            ProducerIsEnabled = newDocumentTemplate.ProducerIsEnabled;
        }
    }
}
