/*
 * Code-behind for a file list that passes user actions to a MainWindowViewModel taken from the
 * resources. Selection changes are mirrored into the view model one item at a time. Dropped files
 * go to AddFiles, and the Delete key removes an image only while the image view is current.
 * Clicking a column header re-sorts the images by filename, file size or pixel count. Each click
 * also moves a sort adorner onto that header and toggles the sort direction when the same header
 * is clicked again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using PdfSplitAndMergeWPF.ViewModel;
using ImageToPDFLib.UI;
using System.ComponentModel;
using ImageToPDFLib.Model;
using ImageToPDFLib;

namespace PdfSplitAndMergeWPF.View
{
    public partial class FileListView : UserControl
    {
        private MainWindowViewModel mainWindowViewModel;

        public FileListView()
        {
            InitializeComponent();
            // FindResource throws if no resource with this key can be found, so the control cannot
            // be built without one.
            mainWindowViewModel = (MainWindowViewModel)this.FindResource("MainWindowViewModel");
        }

        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The console line writes only to standard output, which a windowed WPF application does
        /// not show unless a console is attached.
        /// </summary>
        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Console.WriteLine("listView1.SelectedIndex = " + listView1.SelectedIndex);

            Selector senderlist = sender as Selector;
            // ListView derives from ListBox, so a list view sender also takes this path and the
            // new selection is scrolled into view.
            if (senderlist is ListBox)
            {
                (senderlist as ListBox).ScrollIntoView(senderlist.SelectedItem);
            }

            // Handle the addition and the removal
            foreach (object newItem in e.AddedItems)
            {
                // Each newly selected item is flagged true and each deselected item false, so the
                // view model's IsSelected flags follow a multi-selection without a full rescan.
                mainWindowViewModel.ChangeIsSelectedProperty(newItem, true);
            }

            foreach (object removedItem in e.RemovedItems)
            {
                mainWindowViewModel.ChangeIsSelectedProperty(removedItem, false);
            }
        }

        private void listView1_Drop(object sender, DragEventArgs e)
        {
            // Only file-drop data is handled; any other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                mainWindowViewModel.AddFiles(files);
            }
        }

        private void listView1_PreviewKeyUp(object sender, KeyEventArgs e)
        {           
            // Delete does nothing unless the image view is current.
            if (mainWindowViewModel.CurrentViewIsImageView)
            {
                if (e.Key == Key.Delete)
                {
                    mainWindowViewModel.RemoveImage();
                }
            }
        }

        private void listView1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void listView1_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void listView1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// The last sorted header and its adorner; both stay null until the first header click.
        /// </summary>
        private GridViewColumnHeader currentSortColumn;
        private SortAdorner currentAdorner;
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // We need to unselect the list view items first, because we're about to re-sort - and otherwise the
            // listview isn't able to unselect them properly
            listView1.SelectedItem = null;
            mainWindowViewModel.UnselectAll();

            GridViewColumnHeader column = (sender as GridViewColumnHeader);
            string sortBy = column.Tag as string;
            if (currentSortColumn != null)
            {
                // The previous adorner is removed first, so only one header shows a sort marker at
                // a time.
                AdornerLayer.GetAdornerLayer(currentSortColumn).Remove(currentAdorner);
            }

            // Clicking the same header while it shows Ascending gives Descending; any other case
            // gives Ascending. For example, three clicks on Filename give Ascending, then
            // Descending, then Ascending again.
            ListSortDirection newDir = ListSortDirection.Ascending;
            if (currentSortColumn == column && currentAdorner.Direction == newDir)
                newDir = ListSortDirection.Descending;

            currentSortColumn = column;
            currentAdorner = new SortAdorner(currentSortColumn, newDir);
            currentAdorner.SnapsToDevicePixels = true;

            AdornerLayer.GetAdornerLayer(currentSortColumn).Add(currentAdorner);

            // The header's Tag is matched case-insensitively. A tag matching none of the three
            // keys leaves the order unchanged, but the adorner is still drawn.
            if (sortBy.Equals("Filename", StringComparison.CurrentCultureIgnoreCase))
                mainWindowViewModel.SortImagesBy<string>(image => image.Filename, newDir);
            else if (sortBy.Equals("FileSize", StringComparison.CurrentCultureIgnoreCase))
                mainWindowViewModel.SortImagesBy<long>(image => image.FileLength, newDir);
            else if (sortBy.Equals("Resolution", StringComparison.CurrentCultureIgnoreCase))
                mainWindowViewModel.SortImagesBy<long>(image => image.PixelCount, newDir);
        }

    }
}
