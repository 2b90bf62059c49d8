/*
 * Code-behind for the search-and-replace control; it only loads the XAML layout and has no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElvoZa.View
{
    /// <summary>
    /// Interaction logic for SearchAndReplaceView.xaml
    /// </summary>
    public partial class SearchAndReplaceView : UserControl
    {
        public SearchAndReplaceView()
        {
            this.InitializeComponent();
        }
    }
}
