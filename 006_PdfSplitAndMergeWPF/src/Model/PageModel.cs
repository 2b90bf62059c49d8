using ImageToPDFLib.ViewModel;

namespace PdfSplitAndMergeWPF.Model
{
    /// <summary>One page of the layout preview: the picture of the page and whether it is selected.</summary>
    public class PageModel : BaseViewModel
    {
        private bool m_IsSelected;

        public PageModel(string imagePath)
        {
            ImagePath = imagePath;
        }

        public string ImagePath { get; private set; }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
