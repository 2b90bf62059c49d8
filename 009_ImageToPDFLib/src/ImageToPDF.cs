/*
 * Turns a list of image models into a PDF with PdfSharp. Images are placed in a grid of Columns by
 * Rows cells per page, or each page is sized to its image, and each image can be downscaled to a
 * target DPI and re-encoded as JPEG. GeneratePDFAsync stores its arguments in static fields, opens
 * an optional progress dialog and starts a BackgroundWorker whose DoWork calls GeneratePDF with
 * those fields. Progress reports are marshalled to the UI dispatcher, where a cancel in the dialog
 * sets a flag and requests cancellation, which GeneratePDF polls between steps. On completion the
 * dialog is closed and, if ShowInViewer is set and a PDF was made, the file or its folder is
 * opened.
 */
#region Includes

using ImageToPDFLib.Dialog;
using ImageToPDFLib.Model;
using ImageToPDFLib.Util;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

#endregion Includes

namespace ImageToPDFLib
{
    public class ImageToPDF
    {
        #region Fields

        /// <summary>
        /// Set only when a run asks for a progress dialog and not cleared afterwards, so the
        /// handlers test it for null before each use.
        /// </summary>
        private static ProgressDialog progressDialog;
        /// <summary>
        /// The worker of the latest run. DoWork passes it to GeneratePDF so cancellation can be
        /// polled, and a new call replaces it after asking a busy one to cancel.
        /// </summary>
        private static BackgroundWorker backgroundWorker;
        /// <summary>
        /// Arguments of the latest GeneratePDFAsync call, shared between DoWork on the worker
        /// thread and the completion handler on the UI side.
        /// </summary>
        private static SafeObservable<ImageModel> _images;
        private static string _destfile;
        private static ImageToPDFParameter _param;
        /// <summary>
        /// Set true only in ProgressChanged when the dialog reports a cancel, reset at the start of
        /// each run, and read on completion to skip opening the result.
        /// </summary>
        private static bool generatingHasBeenUserCancelled = false;
        private static int progressBarValue = 0;

        #endregion Fields

        #region Constructors



        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the started worker, or null if setup threw, after logging and showing the error.
        /// The dialog is owned by the main window's handle.
        /// </summary>
        public static BackgroundWorker GeneratePDFAsync(SafeObservable<ImageModel> images, string destfile, ImageToPDFParameter param, bool showProgressDialog = true)
        {
            try
            {
                // A busy earlier run is only asked to cancel and is not awaited, so the new run
                // starts at once.
                if (backgroundWorker != null && backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                }

                _images = images;
                _destfile = destfile;
                _param = param;
                if (showProgressDialog)
                {
                    progressDialog = new ProgressDialog(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                    progressDialog.Title = Resources.Strings.GeneratingPDFDocument;
                    progressDialog.CancelMessage = Resources.Strings.WaitWhileCancelling;
                    progressDialog.Maximum = 100;
                    progressDialog.Value = 0;
                    progressDialog.Line1 = Resources.Strings.Generating;
                    progressDialog.Line3 = "";
                    // Opened before the worker starts, so progress from the first image already
                    // has a dialog to update.
                    progressDialog.ShowDialog(ProgressDialog.PROGDLG.Modal, ProgressDialog.PROGDLG.AutoTime, ProgressDialog.PROGDLG.NoMinimize);
                }

                backgroundWorker = new BackgroundWorker();
                // Reset before RunWorkerAsync so a cancel from an earlier run cannot suppress this
                // run's result.
                generatingHasBeenUserCancelled = false;
                backgroundWorker.DoWork += backgroundWorker_DoWork;
                backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
                // Both flags are needed, because BackgroundWorker throws on ReportProgress without
                // WorkerReportsProgress and on CancelAsync without WorkerSupportsCancellation.
                backgroundWorker.WorkerReportsProgress = true;
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();

                return backgroundWorker;
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. noGUI is false, so save errors are shown in a message box.
        /// Exceptions are caught here, so completion is still raised without an error; the result
        /// tells completion whether a PDF was made.
        /// </summary>
        private static void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Preset so the completion handler reads false if GeneratePDF throws past its own
            // handlers.
            e.Result = false;
            try
            {
                e.Result = GeneratePDF(_images, _destfile, backgroundWorker, _param, false);
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Action closeDialog = () =>
                {
                    if (progressDialog != null)
                    {
                        progressDialog.CloseDialog();
                    }
                };

                // The close is queued on the dispatcher, so it runs only after this handler,
                // including the file wait below, has returned.
                Application.Current.Dispatcher.BeginInvoke(closeDialog);

                // Only a cancel from the progress dialog sets this flag; a run that made no PDF has
                // nothing to open either.
                if (!generatingHasBeenUserCancelled && e.Error == null && (bool)e.Result)
                {
                    if (_param.ShowInViewer)
                    {
                        if (_param.CreateOnePDFFilePerPage)
                        {
                            Application.Current.MainWindow.Activate();
                            // Per-page mode writes several numbered files beside destfile rather
                            // than destfile itself, so the containing folder is opened instead.
                            Process.Start(Path.GetDirectoryName(_destfile));
                        }
                        else
                        {
                            Application.Current.MainWindow.Activate();

                            int count = 0;
                            // Polls up to 20 times at 100 ms each, about two seconds, for the
                            // saved file to appear, then starts it either way.
                            while (!File.Exists(_destfile) && count < 20)
                            {
                                System.Threading.Thread.Sleep(100);
                                count++;
                            }

                            Process.Start(_destfile);
                        }
                    }
                    else
                    {
                        if (File.Exists(_destfile))
                        {
                            FileInfo fi = new FileInfo(_destfile);
                            // Only logs the size. For example, 51200 bytes prints 50kB.
                            Console.WriteLine("filesize = " + (fi.Length / 1024.0) + "kB");
                        }

                    }
                }
                else
                {
                    // On cancel, error or no output, the main window is only brought back to the
                    // front.
                    Application.Current.MainWindow.Activate();
                }
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The body is queued on the dispatcher so the dialog is only touched on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (progressDialog != null)
                {
                    progressDialog.Value = (uint)e.ProgressPercentage;
                    // A cancel is noticed only here. It takes effect after the next progress
                    // report, at the next CancellationPending check in GeneratePDF.
                    if (progressDialog.HasUserCancelled)
                    {
                        generatingHasBeenUserCancelled = true;
                        backgroundWorker.CancelAsync();
                    }
                }
            }));
        }

        /// <summary>
        /// Synchronous core; backgroundWorker may be null when called directly. Returns false on
        /// cancel, when no page was made, or on an error (an IOException of the save included). Each
        /// ImageModel.Image is rotated in place and disposed after drawing. param.Columns and Rows
        /// are overwritten when the page size is the image size.
        /// </summary>
        public static bool GeneratePDF(SafeObservable<ImageModel> images, string destfile, BackgroundWorker backgroundWorker, ImageToPDFParameter param, bool noGUI)
        {
            try
            {
                NLogger.Instance.Log(@"ImageToPDFLib.ImageToPDF.GeneratePDF called.", LogType.DEBUG);

                // create new PDF document
                PdfDocument document = new PdfDocument();
                document.Info.Creator = "Rallavex ImageToPDF";
                document.Info.Author= "Rallavex ImageToPDF";

                document.PageLayout = PdfPageLayout.SinglePage;
                XPdfFontOptions options = new XPdfFontOptions(PdfFontEmbedding.Automatic);

                // create new graphics object
                XGraphics graphics = null;
                XRect box;
                int currentPage = 0;

                // each image adds two steps to the progress bar: imaging and drawing
                double progressBarValueIncrementPerTask = 100.0 / (images.Count) / 2.0;
                // Increments are truncated to whole percent per step. With 3 images each step adds
                // 16, so the bar ends at 96, not 100. With no images the increment is infinite,
                // but the loop never runs.
                int progressValue = 0;

                if (param.PageSizeIsImageSize)
                {
                    // Mutates the caller's param object, so image-sized pages always hold exactly
                    // one image.
                    param.Columns = 1; param.Rows = 1;
                }

                // Each pass fills one page, and index jumps by the cell count. A 2 by 3 grid with
                // 7 images gives passes at 0 and 6, and the second page uses one cell.
                for (int index = 0; index < images.Count; index = index + (param.Columns * param.Rows))
                {
                    if (param.CreateOnePDFFilePerPage)
                    {
                        // The document from the previous pass was already saved at the end of that
                        // pass. The first pass also drops the document created above.
                        if (document != null) { document.Dispose(); }
                        document = new PdfDocument();
                        document.Info.Creator = Resources.Definitions.ApplicationName;
                        document.PageLayout = PdfPageLayout.SinglePage;
                    }

                    PdfPage page = document.AddPage();
                    currentPage++;

                    page.Size = param.PageSize;

                    // swap width and height if the orientation is given and is landscape
                    if (param.PageOrientation == PageOrientation.Landscape)
                    {
                        XUnit pageWidth = page.Width;
                        XUnit pageHeight = page.Height;
                        page.Width = pageHeight;
                        page.Height = pageWidth;
                    }

                    for (int r = 0; r < param.Rows; r++)
                    {
                        for (int c = 0; c < param.Columns; c++)
                        {
                            // Checked per cell before any work, so a cancel returns false without
                            // saving the current page. Files of earlier pages in per-page mode
                            // remain.
                            if (backgroundWorker != null && backgroundWorker.CancellationPending)
                            {
                                return false;
                            }

                            // Row-major order. With 3 columns, the cell at r=1, c=0 takes image
                            // index+3.
                            int currentIndex = index + (r * param.Columns) + c;
                            // Cells past the last image stay empty.
                            if (currentIndex < images.Count)
                            {
                                // First of the two progress steps for this image, reported before
                                // imaging.
                                progressValue = progressValue + (int)progressBarValueIncrementPerTask;
                                if (backgroundWorker != null)
                                {
                                    if (backgroundWorker.CancellationPending)
                                    {
                                        return false;
                                    }
                                    backgroundWorker.ReportProgress(progressValue);
                                }

                                ShowProgress("Processing " + images[currentIndex].Name);

                                Image image = images[currentIndex].Image;
                                image.RotateFlip(images[currentIndex].ImageRotateFlipType);

                                if (param.PageSizeIsImageSize)
                                {
                                    // Converts pixels to points at 72 per inch. For example, 3000
                                    // px at 300 DPI gives 720 pt, which is 10 inches. This
                                    // replaces both the nominal size and the landscape swap.
                                    page.Width = (int)(image.Width * 72.0 / image.HorizontalResolution);
                                    page.Height = (int)(image.Height * 72.0 / image.VerticalResolution);
                                }
                                else if (!double.IsNaN(param.PageSizeMm.Width))
                                {
                                    // A custom millimetre size replaces the nominal one when its
                                    // width is not NaN. It is applied after the landscape swap, so
                                    // it is never swapped.
                                    page.Width = XUnit.FromMillimeter(param.PageSizeMm.Width);
                                    page.Height = XUnit.FromMillimeter(param.PageSizeMm.Height);
                                }

                                // Computed after any resize above, so margins keep their
                                // proportion to the final page size.
                                Thickness margin = ComputeMargin(param, page);

                                if (graphics != null) { graphics.Dispose(); }
                                // A new XGraphics is made for each cell on the same page, after
                                // the previous one is disposed.
                                graphics = XGraphics.FromPdfPage(page);

                                // The background is drawn only for the first cell, because a fill
                                // for later cells would paint over images already drawn on this
                                // page.
                                if (c == 0 && r == 0)
                                {
                                    // fill the complete page with background color
                                    XBrush backgroundColorBrush = new XSolidBrush(XColor.FromArgb(param.BackgroundColor.ToArgb()));

                                    graphics.DrawRectangle(backgroundColorBrush, 0, 0, page.Width, page.Height);
                                }

                                double pageWidth = (double)page.Width;
                                double pageHeight = (double)page.Height;

                                // Cell origin in points. On a 595 pt wide page with 2 columns,
                                // column 1 starts at 297.5.
                                double left = c * (pageWidth / param.Columns);
                                double top = r * (pageHeight / param.Rows);
                                box = new XRect(left + margin.Left, top + margin.Top, pageWidth / param.Columns - margin.Left - margin.Right, pageHeight / param.Rows - margin.Top - margin.Bottom);
                                // Fits the rotated image's aspect ratio inside the margin-inset
                                // cell, centred, with coordinates truncated to whole points.
                                System.Drawing.Rectangle drawing = GetDrawingBox(new System.Drawing.Rectangle((int)box.X, (int)box.Y, (int)box.Width, (int)box.Height), image.Width, image.Height);

                                XImage xImage = null;
                                System.Drawing.Bitmap newImage = null;
                                System.Drawing.Image rawImage = null;
                                string tempFile = null;

                                float inputImageHorizontalResolution = image.HorizontalResolution;
                                float inputImageVerticalResolution = image.VerticalResolution;
                                // For image-sized pages with AdjustDpi, the target DPI replaces
                                // the image's own, and the drawing area becomes the whole page.
                                if (param.AdjustDpi && param.PageSizeIsImageSize)
                                {
                                    inputImageHorizontalResolution = param.Dpi;
                                    inputImageVerticalResolution = param.Dpi;
                                    drawing = new System.Drawing.Rectangle(0, 0, (int)(double)page.Width, (int)(double)page.Height);
                                }

                                // Natural size in points. This is kept only for image-sized pages
                                // without AdjustDpi; the branch below replaces it otherwise.
                                int computedImageWidth = (int)(image.Width * 72.0 / inputImageHorizontalResolution);
                                int computedImageHeight = (int)(image.Height * 72.0 / inputImageVerticalResolution);

                                if (!param.PageSizeIsImageSize || param.AdjustDpi)
                                { 
                                    // Pixels needed to fill the drawing box at param.Dpi. For
                                    // example, a 288 pt wide box at 150 DPI needs 600 px.
                                    computedImageWidth = ComputeResolutionForDPI(param.Dpi, drawing.Width);
                                    computedImageHeight = ComputeResolutionForDPI(param.Dpi, drawing.Height);
                                }

                                bool isHighResolution = false;
                                // Counts as high resolution when the image has more pixels than
                                // the target needs in either direction. Image-sized pages with
                                // AdjustDpi always count, even when the target DPI exceeds the
                                // image's own.
                                if (((computedImageWidth < image.Width || computedImageHeight < image.Height) && (!param.PageSizeIsImageSize || param.AdjustDpi)) || (param.PageSizeIsImageSize && param.AdjustDpi))
                                {
                                    isHighResolution = true;
                                }

                                // Resizing happens only with AdjustDpi, to the computed pixel
                                // size. Otherwise the original image is embedded at its own pixel
                                // size.
                                if (param.AdjustDpi && isHighResolution != false)
                                {
                                    Console.WriteLine("Scaling " + images[currentIndex].Filename + " to " + param.Dpi + " DPI. New image size: " + computedImageWidth + " x " + computedImageHeight);
                                    newImage = ImageUtilities.ResizeImage(image, computedImageWidth, computedImageHeight);

                                    if (param.AdjustJpegQuality)
                                    {
                                        Console.WriteLine("JPEG quality: " + param.JpegQuality + "\n");
                                        // The JPEG is written to a temp file and loaded back, so
                                        // the PDF embeds the re-encoded data at the chosen
                                        // quality.
                                        tempFile = PathHelper.GetTempFileImageFileName(".jpg");
                                        ImageUtilities.SaveJpeg(tempFile, newImage, param.JpegQuality);
                                        rawImage = System.Drawing.Image.FromFile(tempFile);
                                        xImage = XImage.FromFile(tempFile);
                                    }
                                    else
                                    {
                                        Console.WriteLine("\n");
                                        // Without JPEG re-encoding the image is embedded through a
                                        // PNG stream.
                                        xImage = XImage.FromStream(ImageUtilities.ToPngStream(newImage));
                                    }
                                }
                                else
                                {
                                    if (param.AdjustDpi)
                                    {
                                        Console.WriteLine("Resolution of " + images[currentIndex].Filename + " is smaller than " + param.Dpi + " DPI. No scaling needed.");
                                    }
                                    if (param.AdjustJpegQuality)
                                    {
                                        Console.WriteLine("JPEG quality: " + param.JpegQuality + "\n");
                                        tempFile = PathHelper.GetTempFileImageFileName(".jpg");
                                        ImageUtilities.SaveJpeg(tempFile, image, param.JpegQuality);
                                        rawImage = System.Drawing.Image.FromFile(tempFile);
                                        xImage = XImage.FromFile(tempFile);
                                    }
                                    else
                                    {
                                        xImage = XImage.FromStream(ImageUtilities.ToPngStream(image));
                                    }
                                }


                                // The help grid outlines the margin-inset cell box, not the fitted
                                // drawing rectangle.
                                if (param.ShowHelpGrid)
                                {
                                    graphics.DrawRectangle(XPens.LightGray, box);
                                }
                                
                                // Second progress step for this image, reported before drawing.
                                progressValue = progressValue + (int)progressBarValueIncrementPerTask;
                                if (backgroundWorker != null)
                                {
                                    if (backgroundWorker.CancellationPending)
                                    {
                                        return false;
                                    }
                                    backgroundWorker.ReportProgress(progressValue);
                                }
                                if (param.PageSizeIsImageSize && !param.AdjustDpi)
                                {
                                    // Drawn at the origin with no target rectangle. The page was
                                    // already sized from the image's pixels and DPI.
                                    graphics.DrawImage(xImage, new XPoint(0, 0));
                                }
                                else
                                {
                                    graphics.DrawImage(xImage, new XRect(drawing.X, drawing.Y, drawing.Width, drawing.Height));
                                }

                                if (param.CreateBookmarks)
                                {
                                    // One outline entry per image, so a grid page gets one entry
                                    // per filled cell, all pointing at the same page.
                                    document.Outlines.Add(images[currentIndex].Name, page, false);
                                }

                                xImage.Dispose();
                                image.Dispose();
                                if (newImage != null) { newImage.Dispose(); }
                                if (rawImage != null) { rawImage.Dispose(); }
                                // The temp JPEG is deleted only after the XImage and the reloaded
                                // copy are disposed, since a file opened with Image.FromFile stays
                                // locked until disposal.
                                if (tempFile != null && File.Exists(tempFile)) { File.Delete(tempFile); }
                            }

                        }
                    }

                    // Applied after every page. In single-document mode, later passes set the same
                    // values again.
                    SetDocumentInformation(document, param.PdfDocumentInfo);

                    // A null password leaves the corresponding security setting untouched.
                    if (param.OwnerPassword != null)
                    {
                        document.SecuritySettings.OwnerPassword = param.OwnerPassword;
                    }
                    if (param.UserPassword != null)
                    {
                        document.SecuritySettings.UserPassword = param.UserPassword;
                    }
                    if (param.CreateOnePDFFilePerPage)
                    {
                        // Three-digit page suffix. Destfile scan.pdf and page 7 give scan007.pdf
                        // in the same folder, while page 1000 gives scan1000.pdf.
                        string suffix = string.Format("{0:000}", currentPage);
                        string saveFilePath = System.IO.Path.Combine(Path.GetDirectoryName(destfile), Path.GetFileNameWithoutExtension(destfile) + suffix + ".pdf");

                        // An IOException here reaches the outer handler, not the IOException
                        // handler below.
                        document.Save(saveFilePath);
                    }

                }

                try
                {
                    if (!param.CreateOnePDFFilePerPage)
                    {
                        // With no pages, nothing is saved and false is returned. In per-page mode
                        // an empty list skips this block and the method returns true.
                        if (document.PageCount > 0)
                        {
                            document.Save(destfile);
                        }
                        else
                        {
                            Console.WriteLine("No images found");
                            return false;
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // noGUI chooses between the console and a message box only for this save
                    // error. The outer handler shows a message box either way.
                    if (noGUI)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    else
                    {
                        MessageBox.Show(ex.Message);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Copies only non-null fields, so the Author set when the document was created stays when
        /// pdfDocumentInfo.Author is null. A null info object changes nothing.
        /// </summary>
        private static void SetDocumentInformation(PdfDocument outputDocument, Model.PdfDocumentInfo pdfDocumentInfo)
        {
            if (pdfDocumentInfo != null)
            {
                if (pdfDocumentInfo.Title != null) { outputDocument.Info.Title = pdfDocumentInfo.Title; }
                if (pdfDocumentInfo.Subject != null) { outputDocument.Info.Subject = pdfDocumentInfo.Subject; }
                if (pdfDocumentInfo.Keywords != null) { outputDocument.Info.Keywords = pdfDocumentInfo.Keywords; }
                if (pdfDocumentInfo.Author != null) { outputDocument.Info.Author = pdfDocumentInfo.Author; }
            }
        }

        /// <summary>
        /// Margins are given in millimetres, measured against param.PageSize with width and height
        /// swapped when not portrait. The chosen orientation is read from param, as the page's own
        /// stays portrait when its width and height are swapped. Returns zero margins on failure.
        /// </summary>
        private static Thickness ComputeMargin(ImageToPDFParameter param, PdfPage page)
        {
            Thickness margin = new Thickness(0, 0, 0, 0);
            try
            {
                // Nominal page size from param.PageSize, taken in points and converted to
                // millimetres.
                double widthMm = param.PageOrientation == PageOrientation.Portrait ? XUnit.FromPoint(PageSizeConverter.ToSize(param.PageSize).Width).Millimeter : XUnit.FromPoint(PageSizeConverter.ToSize(param.PageSize).Height).Millimeter;
                double heightMm = param.PageOrientation == PageOrientation.Portrait ? XUnit.FromPoint(PageSizeConverter.ToSize(param.PageSize).Height).Millimeter : XUnit.FromPoint(PageSizeConverter.ToSize(param.PageSize).Width).Millimeter;

                // Passes the page's actual size, so margins keep their proportion after the page
                // was resized from the image or from PageSizeMm.
                margin = GetMarginForResolution(param.Margin, widthMm, heightMm, page.Width, page.Height);
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return margin;
        }

        /// <summary>
        /// Progress text goes only to the console.
        /// </summary>
        private static void ShowProgress(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Fits an image aspect ratio into inputRect and centres it. A 400x300 box with a 1000x500
        /// image gives 400x200 at y+50, and with a 500x1000 image gives 150x300 at x+125.
        /// </summary>
        public static System.Drawing.Rectangle GetDrawingBox(System.Drawing.Rectangle inputRect, int imageWidth, int imageHeight)
        {
            try
            {
                int width = inputRect.Width;
                int height = inputRect.Height;

                double inputAspect = (double)width / (double)height;
                int drawingWidth = width;
                int drawingHeight = height;

                double imageAspect = 0;
                imageAspect = (double)imageWidth / (double)imageHeight;

                // An image wider than the box keeps the box width and shrinks the height.
                // Otherwise it keeps the height and shrinks the width.
                if (imageAspect > inputAspect)
                {
                    drawingHeight = (int)(width / imageAspect);
                }
                else
                {
                    drawingWidth = (int)(imageAspect * height);
                }

                // Half of the unused width or height goes on each side.
                double xOffset = inputRect.X + 0.5 * (width - drawingWidth);
                double yOffset = inputRect.Y + 0.5 * (height - drawingHeight);
                // The height is recomputed from width and aspect, which matches drawingHeight up
                // to truncation.
                return new System.Drawing.Rectangle((int)xOffset, (int)yOffset, drawingWidth, (int)(drawingWidth / imageAspect));
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return default(System.Drawing.Rectangle);
            }
        }

        /// <summary>
        /// Same fit as the overload above, but the aspect comes from the model's Image, and that
        /// Image is disposed after its size is read.
        /// </summary>
        public static System.Drawing.Rectangle GetDrawingBox(System.Drawing.Rectangle inputRect, ImageModel image)
        {
            try
            {
                int width = inputRect.Width;
                int height = inputRect.Height;

                double inputAspect = (double)width / (double)height;
                System.Drawing.Image img = image.Image;
                int drawingWidth = width;
                int drawingHeight = height;

                double imageAspect = 0;
                // Width and height are swapped for any rotation other than 0 or 180 degrees, so
                // the fit uses the turned shape.
                if (image.ImageRotation == Rotation.Rotate0 || image.ImageRotation == Rotation.Rotate180)
                {
                    imageAspect = (double)img.Width / (double)img.Height;
                }
                else
                {
                    imageAspect = (double)img.Height / (double)img.Width;
                }

                if (imageAspect > inputAspect)
                {
                    drawingHeight = (int)(width / imageAspect);
                }
                else
                {
                    drawingWidth = (int)(imageAspect * height);
                }

                double xOffset = inputRect.X + 0.5 * (width - drawingWidth);
                double yOffset = inputRect.Y + 0.5 * (height - drawingHeight);
                img.Dispose();
                return new System.Drawing.Rectangle((int)xOffset, (int)yOffset, drawingWidth, (int)(drawingWidth / imageAspect));
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return default(System.Drawing.Rectangle);
            }
        }

        /// <summary>
        /// Each millimetre margin becomes a fraction of the page's millimetre size, then a length
        /// in resX and resY. For example, 10 mm of 210 mm on a 595 pt page gives about 28.3 pt.
        /// Zero margins are returned if this throws.
        /// </summary>
        private static Thickness GetMarginForResolution(Thickness marginMm, double pageWidthMm, double pageHeightMm, double resX, double resY)
        {
            Thickness margin = new Thickness(0, 0, 0, 0);
            try
            {
                // 100% width = X% margin
                double left = marginMm.Left / pageWidthMm;
                double top = marginMm.Top / pageHeightMm;
                double right = marginMm.Right / pageWidthMm;
                double bottom = marginMm.Bottom / pageHeightMm;

                margin = new Thickness(left * resX, top * resY, right * resX, bottom * resY);
            }
            catch (Exception ex)
            {
                NLogger.Instance.Log(@"An error occured: " + ex.Message, LogType.ERROR);
                NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
                MessageBox.Show(Resources.Strings.ErrorOccured + ": " + ex.Message, Resources.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return margin;
        }

        public static double PointToInch(double pointValue)
        {
            // 72 points per inch, so 144 pt gives 2 inches.
            return pointValue / 72.0;
        }

        public static double InchToPoint(double inchValue)
        {
            // 72 points per inch, so 2 inches give 144 pt.
            return inchValue * 72.0;
        }

        /// <summary>
        /// Pixels covering a length in points at the given DPI, truncated. For example, 595 pt at
        /// 300 DPI gives 2479 px.
        /// </summary>
        public static int ComputeResolutionForDPI(int dpi, double point)
        {
            return (int)(point * dpi / 72.0);
        }

        #endregion Methods
    }
}
