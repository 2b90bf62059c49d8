/*
 * Code-behind for the thumbnail list of images, working against the same kind of view model as the
 * file list. The ListView's DataContext is the control itself, so its templates bind to three
 * dependency properties here: background colour, drop shadow colour and label visibility. Height
 * changes are passed to the view model as the template grid height, minus a fixed offset. Dropped
 * files are added. Delete and double-click act only in image view, and left clicks are marked
 * handled while the page view without page size is current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Win32;
using PdfSplitAndMergeWPF.ViewModel;
using ImageToPDFLib;

namespace PdfSplitAndMergeWPF.View
{
    public partial class ImageView : UserControl
    {
        // For the image view, we will subtract the hight of each item by this much, so that items in the image view
        // are scaled to a size about right for an A4-like format
        private const double itemHeightOffset = 38.0;

        private MainWindowViewModel mainWindowViewModel;

        public ImageView()
        {
            InitializeComponent();
            // FindResource throws if the key is not found.
            mainWindowViewModel = (MainWindowViewModel)this.FindResource("MainWindowViewModel");
            // Binding the list to this control, rather than to the inherited context, lets its
            // templates reach BackgroundColor, DropShadowColor and LabelVisibility.
            this.listView1.DataContext = this;
        }

        #region Event Handlers
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ListView derives from ListBox, so the newly selected item is scrolled into view.
            Selector senderlist = sender as Selector;
            if (senderlist is ListBox)
            {
                (senderlist as ListBox).ScrollIntoView(senderlist.SelectedItem);
            }
        }

        private void listView1_Drop(object sender, DragEventArgs e)
        {
            // Only file-drop data is handled; other drag formats are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                mainWindowViewModel.AddFiles(files);
            }
        }

        private void listView1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes matter. For example, a new height of 500 sets TemplateGridHeight
            // to 462.
            if (e.HeightChanged)
            {
                Console.WriteLine("ImageView.listView1_SizeChanged called. New height: " + e.NewSize.Height);
                mainWindowViewModel.TemplateGridHeight = e.NewSize.Height - itemHeightOffset;
                NLogger.Instance.Log("ImageView: Height set to " + mainWindowViewModel.TemplateGridHeight, LogType.DEBUG);
            }
        }

        private void listView1_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key removes an image only while the image view is current.
            if (mainWindowViewModel.CurrentViewIsImageView)
            {
                if (e.Key == Key.Delete)
                {
                    mainWindowViewModel.RemoveImage();
                }
            }
        }

        // Dependency properties
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(ImageView),
                new UIPropertyMetadata(Colors.White));

        /// <summary>
        /// Defaults to white, from the registration metadata above.
        /// </summary>
        public Color BackgroundColor
        {
            get { return (Color)this.GetValue(BackgroundColorProperty); }
            set { this.SetValue(BackgroundColorProperty, value); }
        }

        private void listView1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops routed handlers that run later from processing the
            // click while this mode is active.
            if (mainWindowViewModel.CurrentViewIsPageViewNoPageSize)
                e.Handled = true;
        }

        /// <summary>
        /// Defaults to light gray.
        /// </summary>
        public static readonly DependencyProperty DropShadowColorProperty =
            DependencyProperty.Register("DropShadowColor", typeof(Color), typeof(ImageView),
                new UIPropertyMetadata(Colors.LightGray));

        public Color DropShadowColor
        {
            get { return (Color)this.GetValue(DropShadowColorProperty); }
            set { this.SetValue(DropShadowColorProperty, value); }
        }

        /// <summary>
        /// Labels are visible unless this property is set otherwise.
        /// </summary>
        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(ImageView),
                new UIPropertyMetadata(Visibility.Visible));

        public Visibility LabelVisibility
        {
            get { return (Visibility)this.GetValue(LabelVisibilityProperty); }
            set { this.SetValue(LabelVisibilityProperty, value); }
        }

        /// <summary>
        /// A double-click opens the selected image only in image view; in other views it does
        /// nothing.
        /// </summary>
        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (mainWindowViewModel.CurrentViewIsImageView)
                mainWindowViewModel.OpenSelectedImage();
        }

        #endregion       
    }
}
