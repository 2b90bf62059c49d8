/*
 * Renders page previews by placing images on a grid of Columns × Rows cells per page. Each image
 * is scaled to fit its cell and centred there, and each page is saved as a JPEG at a temporary
 * path. RecomputeDoWork runs under a BackgroundWorker: it reports progress twice per image and
 * returns null as soon as it sees a cancellation request. Finished pages are added both to Pages
 * and to the returned collection. SelectedIndex keeps the IsSelected flags of the pages in step
 * with the index. GetDrawingBox works out the aspect-preserving rectangle, taking rotation into
 * account.
 */
using System;
using System.Linq;
using System.Text;
using PdfSplitAndMergeWPF.Model;
using ImageToPDFLib.ViewModel;
using ImageToPDFLib;
using System.Windows;
using System.Drawing;
using ImageToPDFLib.Model;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.ComponentModel;
using ImageToPDFLib.Util;
using DaldaLia;

namespace PdfSplitAndMergeWPF.ViewModel
{
    public class PageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for ListViewPagesHeight.
        /// </summary>
        private double _listViewPagesHeight;

        public PageViewModel()
            : base()
        {
            // Pages starts empty and receives each page that RecomputeDoWork finishes.
            this.Pages = new SafeObservable<PageModel>();
        }

        public SafeObservable<PageModel> Pages { get; set; }

        /// <summary>
        /// -1 means no page is selected.
        /// </summary>
        private int _imagesSelectedIndex = -1; // The index of the currently-selected image
        /// <summary>
        /// The SelectedIndex property represents the index of the page that is currently
        /// selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return _imagesSelectedIndex; }
            set
            {
                if (value != _imagesSelectedIndex)
                {
                    // Unselect the old image
                    if (_imagesSelectedIndex >= 0 && _imagesSelectedIndex < Pages.Count)
                        Pages[_imagesSelectedIndex].IsSelected = false;

                    _imagesSelectedIndex = value;

                    // Select the new image
                    if (_imagesSelectedIndex >= 0 && _imagesSelectedIndex < Pages.Count)
                        Pages[_imagesSelectedIndex].IsSelected = true;

                    base.NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// Returns a new collection of the pages built on this run, or null on cancellation. Pages
        /// built before a cancellation stay in Pages. ReportProgress requires the worker to have
        /// WorkerReportsProgress set.
        /// </summary>
        public SafeObservable<PageModel> RecomputeDoWork(SafeObservable<ImageModel> Images, int pageWidth, int pageHeight, int Columns, int Rows, Thickness imageMargin, System.Windows.Media.Color PageBackgroundColor, bool showHelpGrid, BackgroundWorker backgroundWorker)
        {
            SafeObservable<PageModel> result = new SafeObservable<PageModel>();

            Console.WriteLine("RecomputeDoWork() called. pageWidth = " + pageWidth + ", pageHeight = " + pageHeight);

            result.Clear();
            // Each image reports progress twice, so each half gets 100 / count / 2; with 8 images
            // that is 6.25, summed as it is and cast only when reported. With no images the loop
            // never runs and the division result is unused.
            double percentageOfTaskDonePerBitmap = 100.0 / Images.Count / 2;
            double percentageComplete = 0;

            // The outer loop steps one page's worth of cells at a time. For example, 10 images on
            // a 2×2 grid give i = 0, 4 and 8, so three pages, and the last page has two empty
            // cells.
            for (int i = 0; i < Images.Count; i += (Columns * Rows))
            {
                if (backgroundWorker.CancellationPending)
                    return null;

                // The 24-bit RGB bitmap has no alpha, so only R, G and B of the background colour
                // are used.
                Bitmap bm = new Bitmap(pageWidth, pageHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                // Each page gets its own temporary JPEG path, which becomes the PageModel's
                // source.
                string imagePreviewPath = PathHelper.GetTempFileImageFileName(".jpg");

                Graphics g = Graphics.FromImage(bm);
                System.Drawing.Color bkColor = System.Drawing.Color.FromArgb(PageBackgroundColor.R, PageBackgroundColor.G, PageBackgroundColor.B);
                System.Drawing.Brush brush = new SolidBrush(bkColor);
                g.FillRectangle(brush, 0, 0, pageWidth, pageHeight);
                brush.Dispose();
                for (int j = 0; j < Rows; j++)
                {
                    for (int k = 0; k < Columns; k++)
                    {
                        if (backgroundWorker.CancellationPending)
                            return null;

                        // Cells are numbered row by row. With i = 4 and Columns = 2, the cell at j
                        // = 1, k = 0 holds image 6.
                        int index = i + j * Columns + k;
                        // Cells past the last image keep the background colour and report no
                        // progress.
                        if (index < Images.Count)
                        {
                            percentageComplete += percentageOfTaskDonePerBitmap;
                            if (!backgroundWorker.CancellationPending)
                                backgroundWorker.ReportProgress((int)percentageComplete);

                            double width = pageWidth;
                            double height = pageHeight;

                            // A page of 800×1000 on a 2×2 grid gives 400×500 cells. The cell at k
                            // = 1, j = 1 starts at (400, 500), and a margin of 10 on each side
                            // gives the box (410, 510, 380, 480).
                            double singleWidth = width / Columns;
                            double singleHeight = height / Rows;
                            double left = k * singleWidth;
                            double top = j * singleHeight;

                            Rectangle box = new Rectangle(
                                    (int)left + (int)imageMargin.Left,
                                    (int)top + (int)imageMargin.Top,
                                    (int)(singleWidth - imageMargin.Left - imageMargin.Right),
                                    (int)(singleHeight - imageMargin.Top - imageMargin.Bottom));
                            // The help grid outlines the inner margin box and the whole cell in
                            // light gray. It is drawn before the image, so the image covers any
                            // lines it overlaps.
                            if (showHelpGrid)
                            {
                                g.DrawRectangle(Pens.LightGray, box);
                                Rectangle outerBox = new Rectangle(
                                        (int)(left),
                                        (int)(top),
                                        (int)(singleWidth),
                                        (int)(singleHeight));
                                g.DrawRectangle(Pens.LightGray, outerBox);
                            }
                            // The second half of this image's share of progress. With 8 images the
                            // reported values run 6, 12, 18 and so on up to 100.
                            percentageComplete += percentageOfTaskDonePerBitmap;
                            if (backgroundWorker.CancellationPending)
                                return null;

                            if (!backgroundWorker.CancellationPending)
                            {
                                try
                                {
                                    backgroundWorker.ReportProgress((int)percentageComplete);
                                }
                                catch (System.Exception)
                                { }
                            }
                            // Now add the actual image

                            Rectangle imageBox = GetDrawingBox(box, Images[index], true);
                            Images[index].Height = imageBox.Height;
                            
                            // The preview is loaded from disk and rotated or flipped by the
                            // model's ImageRotateFlipType before drawing. It is disposed right
                            // after drawing.
                            System.Drawing.Image curImage = System.Drawing.Image.FromFile(Images[index].ImagePreviewFullPath);
                            curImage.RotateFlip(Images[index].ImageRotateFlipType);

                            if (backgroundWorker.CancellationPending)
                                return null;
                            Console.WriteLine("RecomputeDoWork: Pages.Count = " + result.Count);

                            g.DrawImage(curImage, imageBox);
                            curImage.Dispose();
                        }
                    }
                }
                // The Graphics object is released before the bitmap is encoded and saved.
                g.Dispose();

                // Save with a compression parameter
                byte nQuality = 100;

                // The JPEG quality parameter is set to 100.
                System.Drawing.Imaging.EncoderParameter qualityParam = new System.Drawing.Imaging.EncoderParameter(
                    System.Drawing.Imaging.Encoder.Quality, (long)nQuality);
                // The encoder is looked up by the JPEG MIME type.
                System.Drawing.Imaging.ImageCodecInfo codec = ImageToPDFLib.Misc.PdfMerger.GetEncoderInfo("image/jpeg");
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                encoderParams.Param[0] = qualityParam;
                if (backgroundWorker.CancellationPending)
                    return null;
                bm.Save(imagePreviewPath, codec, encoderParams);

                // Clean up
                bm.Dispose();

                Console.WriteLine("RecomputeDoWork: Adding new page. result.Count = " + result.Count);

                // On success, the page goes into both collections as two separate PageModel
                // objects pointing at the same file.
                if (!backgroundWorker.CancellationPending)
                {
                    // Add the page to the master list (i.e. Pages)
                    Pages.Add(new PageModel(imagePreviewPath));
                    result.Add(new PageModel(imagePreviewPath));
                }
                else
                    return null;
            }

            return result;
        }

        /// <summary>
        /// Fits the image inside inputRect and centres it. With preview true, the image's preview
        /// file is read from disk; otherwise image.Image is used. For 90° and 270° rotations, the
        /// aspect ratio is inverted so that the box matches the rotated shape.
        /// </summary>
        public static Rectangle GetDrawingBox(Rectangle inputRect, ImageModel image, bool preview)
        {
            int inputWidth = inputRect.Width;
            int inputHeight = inputRect.Height;
            double inputAspect = (double)inputWidth / (double)inputHeight;

            System.Drawing.Image curImage = preview ? System.Drawing.Image.FromFile(image.ImagePreviewFullPath) : image.Image;
            int width = inputWidth;
            int height = inputHeight;

            double imageAspect = 0;
            if (image.ImageRotation == Rotation.Rotate0 || image.ImageRotation == Rotation.Rotate180)
                imageAspect = (double)curImage.Width / (double)curImage.Height;
            else
                imageAspect = (double)curImage.Height / (double)curImage.Width;

            // A box of 400×300 (aspect 1.33) with an 800×400 image (aspect 2) takes the first
            // branch: height 200, y offset 50. Rotated by 90°, the aspect becomes 0.5, so width
            // 150, x offset 125.
            if (imageAspect > inputAspect)
            {
                height = (int)(inputWidth / imageAspect);
            }
            else
            {
                width = (int)(imageAspect * inputHeight);
            }

            double x = inputRect.X + 0.5 * (inputWidth - width);
            double y = inputRect.Y + 0.5 * (inputHeight - height);

            curImage.Dispose();

            // The returned height is recomputed as width / imageAspect rather than taken from the
            // height variable. In the examples above this gives 200 and 300.
            return new Rectangle((int)x, (int)y, width, (int)(width / imageAspect));
        }

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public double ListViewPagesHeight
        {
            get { return _listViewPagesHeight; }

            set
            {
                if (value != _listViewPagesHeight)
                {
                    _listViewPagesHeight = value;
                    Console.WriteLine("ListViewPagesHeight = " + _listViewPagesHeight);
                    NotifyPropertyChanged("ListViewPagesHeight");
                }
            }
        }

    }
}
