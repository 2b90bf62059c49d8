using System.Collections.ObjectModel;
using System.ComponentModel;

namespace YC4Helper
{
    /// <summary>
    /// A help topic in the tree: its parent, its children, and the selection and expansion state that
    /// the TreeView binds TwoWay.
    /// </summary>
    public class DocItemViewModel : DocItem, INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isExpanded;

        public DocItemViewModel()
        {
            Children = new ObservableCollection<DocItemViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DocItemViewModel Parent { get; set; }

        public ObservableCollection<DocItemViewModel> Children { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Expanding a topic expands its parents too, so a nested topic that a search finds becomes visible.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                if (isExpanded && Parent != null)
                {
                    Parent.IsExpanded = true;
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
