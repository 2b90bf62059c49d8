/*
 * Keeps the state of an image-to-PDF window: an ordered Images list whose tracked selection
 * (_imagesSelectedIndex) is mirrored in each ImageModel's IsSelected flag, plus layout and
 * compression options that Init loads from Settings and each setter saves back. Option setters
 * schedule a size estimate through a one-second debounce timer, which posts GeneratePreviewPDF to
 * the UI dispatcher; that writes preview.pdf to the temp folder via GeneratePDF, and a 2.5-second
 * polling timer reports its size. The optimize commands reuse that loop as a bisection over JPEG
 * quality or DPI until the file fits MaxFileSize. Recompute lays out page thumbnails on a
 * BackgroundWorker through PageViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSplitAndMergeWPF.Enumerations;
using PdfSplitAndMergeWPF.Misc;
using PdfSplitAndMergeWPF.Model;
using PdfSplitAndMergeWPF.Properties;
using PdfSplitAndMergeWPF.Resources;
using PdfSplitAndMergeWPF.Util;
using System.Timers;
using System.Diagnostics;
using System.Threading;
using WPFExtensions.Controls;
using ImageToPDFLib;
using ImageToPDFLib.MVVM;
using ImageToPDFLib.ViewModel;
using ImageToPDFLib.Model;

namespace PdfSplitAndMergeWPF.ViewModel
{
    public class MainWindowViewModel : BaseViewModel
    {

        /// <summary>
        /// Created lazily by the getter, so reading MetadataViewModel never yields null, even after
        /// null is assigned through the setter. GeneratePDF reads its MetadataIsEnabled and
        /// PdfDocumentInfo to decide whether document metadata goes into the output.
        /// </summary>
        MetadataViewModel _metadataViewModel;
        public MetadataViewModel MetadataViewModel
        {
            get
            {
                if (_metadataViewModel == null)
                {
                    _metadataViewModel = new MetadataViewModel();
                }
                return _metadataViewModel;
            }
            set
            {
                _metadataViewModel = value;
                NotifyPropertyChanged("MetadataViewModel");
            }
        }

        public delegate void IncreaseProgressDelegate();
        public delegate void RecomputeDoWorkDelegate();

        /// <summary>
        /// Backing field for CurrentView. Its setter starts recomputation and raises the
        /// notifications of every flag derived from it, so assign the property rather than this
        /// field.
        /// </summary>
        private EView _currentView;

        /// <summary>
        /// Holds the worker returned by the last preview GeneratePDF call. It can be null, for
        /// instance when CanGeneratePDF was false at that moment.
        /// </summary>
        private BackgroundWorker sizeEstimationBackgroundWorker;
        /// <summary>
        /// Polling timer created by the first DoGeneratePreviewPDF call. It raises
        /// computePreviewPDFTimer_Elapsed on a thread-pool thread every 2.5 seconds, so the size
        /// display and each optimization step follow from polling the preview file rather than from
        /// the worker's completion.
        /// </summary>
        System.Timers.Timer timer;

        private string _fileSizeInfoText;
        private bool _optimizationRunning = false;

        /// <summary>
        /// Counts preview generations within the current optimization run. GeneratePreviewPDF turns
        /// it into progress as 100 / maxSteps * counter, e.g. the third step of a 7-step JPEG run
        /// shows about 42.9%. maxSteps is set to 7 for JPEG quality and 9 for DPI, roughly how many
        /// halvings of the 101- and 600-wide ranges it takes before the step drops below one.
        /// </summary>
        private int optimizationCounter = 0;
        private int maxSteps = 7;

        /// <summary>
        /// Bisection state. min and max are the full search range set by OptimizeFileSize (0 to
        /// 101) or OptimizeDpi (0 to 600), currentMin and currentMax are the interval still open,
        /// and currentValue is the candidate being tried. They are doubles, so halves such as 50.5
        /// are kept exactly and only the value passed on is truncated to int.
        /// </summary>
        private double min = 0.0;
        private double max = 0.0;
        private double currentMin = 0.0;
        private double currentMax = 0.0;
        private double currentValue = 0.0;

        /// <summary>
        /// Backing fields for the tab bindings. Each matching setter maps a newly selected tab to a
        /// CurrentView value.
        /// </summary>
        private bool _tabHomeSelected;
        private bool _tabFileListViewSelected;
        private bool _tabPageLayoutSelected;
        private bool _tabPDFOptionsSelected;
        private double _templateGridWidth;

        private bool _controlsEnabled;
        private bool _progressBarIsVisible;

        private double _progressBarValue;
        private double _progressBarMaximum;
        /// <summary>
        /// Height of the page template area. RecomputeDoWork makes thumbnails this height minus 21
        /// and scales the margins to it.
        /// </summary>
        private double _templateGridHeight;
        private System.Windows.Media.Color _pageBackgroundColor;
        /// <summary>
        /// Selects what the bisection in computePreviewPDFTimer_Elapsed varies: true for
        /// JpegQuality (set by OptimizeFileSize), false for Dpi (set by OptimizeDpi).
        /// </summary>
        private bool optimizingJpegQuality = true;

        public MainWindowViewModel()
        {
            Init();
        }

        /// <summary>
        /// Restores the last saved options into the properties. Images is created first because
        /// many setters below read Images.Count to decide whether to schedule a preview, and with
        /// the list still empty those previews are skipped. Because setters have side effects,
        /// AutoRefresh is assigned before the layout values, so when it is on, the Columns, Rows,
        /// colour, margin and orientation setters each call Recompute here.
        /// </summary>
        private void Init()
        {
            MainWindowTitle = Strings2.ApplicationName;
            ParentHandle = new IntPtr(0);
            Images = new SafeObservable<ImageModel>();
            TemplateGridWidth = 210;
            TemplateGridHeight = 297;
            CurrentView = EView.PageView;

            Settings settings = new Settings();
            AdjustDpi = settings.AdjustDpi;
            Dpi = settings.Dpi;
            AdjustJpegQuality = settings.AdjustJpegQuality;
            JpegQuality = settings.JpegQuality;
            AutoRefresh = settings.AutoRefresh;
            Columns = settings.Columns;
            Rows = settings.Rows;
            // Each assignment goes through the setter, which saves the colour and acts only when
            // the value differs. The stored colour is rebuilt from its R, G and B parts only, so
            // the result is always fully opaque.
            PageBackgroundColor = System.Windows.Media.Colors.White;
            PageBackgroundColor = System.Windows.Media.Color.FromRgb(settings.BackgroundColor.R, settings.BackgroundColor.G, settings.BackgroundColor.B);
            // Margins are kept in millimetres, since RecomputeDoWork divides them by the page size
            // in mm. They use WPF Thickness order: left, top, right, bottom.
            ImageMargin = new Thickness(settings.ImageMarginLeft, settings.ImageMarginTop, settings.ImageMarginRight, settings.ImageMarginBottom);
            SetPageSize = settings.SetPageSize;
            CreateBookmarks = settings.CreateBookmarks;
            ShowInViewer = settings.ShowInViewer;
            PageOrientation = settings.OrientationIsPortrait ? PageOrientation.Portrait : PageOrientation.Landscape;
            SinglePDFFileIsChecked = settings.SaveSinglePDFFile;
            // MaxFileSize is in kilobytes: the polling handler compares the preview length against
            // MaxFileSize * 1024 bytes.
            MaxFileSize = settings.MaxFileSize;
            AlwaysSaveAs = settings.AlwaysSaveAs;

            ProgressBarValue = 0;
            ProgressBarIsVisible = false;
            ProgressBarMaximum = 100;

            // Without a saved destination, a folder under the user's Personal (Documents) folder
            // is used. In either case the folder is created when it is missing.
            if (string.IsNullOrEmpty(settings.DestinationPath))
            {
                string defaultPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string destinationPath = System.IO.Path.Combine(defaultPath, Strings.DocumentsFolderNameImage);
                if (!System.IO.Directory.Exists(destinationPath))
                {
                    System.IO.Directory.CreateDirectory(destinationPath);
                }
                DestinationPath = destinationPath;
            }
            else
            {
                DestinationPath = settings.DestinationPath;
                if (!System.IO.Directory.Exists(DestinationPath))
                {
                    System.IO.Directory.CreateDirectory(DestinationPath);
                }
            }
            DestinationFile = settings.Filename;

            // Lists every PageSize name except Undefined (matched ignoring case) for the page size
            // picker, in the order Enum.GetNames returns them, which is by underlying value.
            string[] pageSizeNames = Enum.GetNames(typeof(PageSize));
            PageSizes = new ObservableCollection<string>();
            foreach (string pageSizeName in pageSizeNames)
            {
                if (!pageSizeName.Equals("Undefined", StringComparison.InvariantCultureIgnoreCase))
                {
                    PageSizes.Add(pageSizeName);
                }
            }

            // Parsing ignores case and throws if the saved name is not a PageSize member. The
            // field is set before SelectedPageSize, so that setter finds no change and does
            // nothing; PaperSize is therefore assigned explicitly here.
            _currentPageSize = (PageSize)Enum.Parse(typeof(PageSize), settings.PageSize, true);
            PaperSize = PageSizeConverter.ToSize(_currentPageSize);
            SelectedPageSize = _currentPageSize.ToString();

            NotifyPropertyChanged("ImagesSelectedIndex");
            NotifyPropertyChanged("SelectedImages");
            NotifyPropertyChanged("SelectedImage");

            ImageViewOrientation = System.Windows.Controls.Orientation.Horizontal;

            // A fresh worker that supports cancellation; DoGeneratePreviewPDF later replaces it
            // with the one GeneratePDF returns.
            sizeEstimationBackgroundWorker = new BackgroundWorker();
            sizeEstimationBackgroundWorker.WorkerSupportsCancellation = true;

            // The web and donation links depend on the UI language: a language code starting with
            // "de" selects the alternate pair.
            WebLink = "www.software-vendor.example";
            donateLink = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_EN";
            if (App.CurrentLanguage.StartsWith("de"))
            {
                WebLink = "www.software-vendor-de.example";
                donateLink = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_DE";
            }
        }

        public PageViewModel PageViewModel { get; set; }

        /// <summary>
        /// Changing the view clears the size text, and entering PageView starts a full Recompute
        /// with size estimation. Every listed property is re-notified so its bindings re-read it;
        /// the computed ones among them raise no events of their own.
        /// </summary>
        public EView CurrentView
        {
            get
            {
                return _currentView;
            }
            set
            {
                if (value != _currentView)
                {
                    _currentView = value;
                    FileSizeInfoText = string.Empty;
                    if (_currentView == EView.PageView)
                    {
                        Recompute(true);
                    }
                    NotifyPropertyChanged("CurrentView");
                    NotifyPropertyChanged("CurrentViewIsImageView");
                    NotifyPropertyChanged("CurrentViewIsPageView");
                    NotifyPropertyChanged("CurrentViewIsPDFOptions");
                    NotifyPropertyChanged("CurrentViewIsPageViewNoPageSize");
                    NotifyPropertyChanged("TabPDFOptionsSelected");
                    NotifyPropertyChanged("TabPageNumberingSelected");
                    NotifyPropertyChanged("TabHomeSelected");
                    NotifyPropertyChanged("TabFileListViewSelected");
                    NotifyPropertyChanged("TabPageLayoutSelected");
                    NotifyPropertyChanged("HintLabelIsVisible");
                    NotifyPropertyChanged("CanOptimizeFileSize");
                    NotifyPropertyChanged("CanCancelOptimization");
                }
            }
        }

        public string MainWindowTitle { get; set; }

        /// <summary>
        /// Queues the preview build on the UI dispatcher with BeginInvoke, so it can be called from
        /// the thread-pool threads of both System.Timers.Timer handlers and returns at once. During
        /// an optimization, each call counts one step and moves the progress bar before the build
        /// starts; e.g. with maxSteps 9, the first DPI step shows about 11.1%.
        /// </summary>
        private void GeneratePreviewPDF(int dpi, bool adjustDpi, int quality, bool adjustJpegQuality)
        {
            Action action = new Action(() =>
            {
                if (OptimizationRunning)
                {
                    optimizationCounter++;
                    ProgressBarIsVisible = true;
                    ProgressBarValue = 100d / maxSteps * optimizationCounter;
                }
                DoGeneratePreviewPDF(dpi, adjustDpi, quality, adjustJpegQuality);
            });
            System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Builds preview.pdf in the application temp folder through the normal GeneratePDF path,
        /// with no progress dialog, no viewer and a single output file. Deleting the old preview
        /// first means the polling timer shows the waiting text, not a stale size, until the new
        /// file appears. A failed delete is only written to the console, and generation goes on.
        /// </summary>
        private void DoGeneratePreviewPDF(int dpi, bool adjustDpi, int quality, bool adjustJpegQuality)
        {
            string previewFile = "preview.pdf";
            string previewPath = System.IO.Path.Combine(AppDataHelper.GetTempPath(), previewFile);
            FileSizeInfoText = OptimizationRunning ? Strings.OptimizationRunning : Strings.RecomputingPDFSize;
            if (System.IO.File.Exists(previewPath))
            {
                try
                {
                    System.IO.File.Delete(previewPath);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }
            // Passing overwriteExistingFile as true means the AlwaysSaveAs overwrite prompt never
            // appears for the preview. The call writes nothing when CanGeneratePDF is false, e.g.
            // when DestinationFile is empty.
            sizeEstimationBackgroundWorker = GeneratePDF(AppDataHelper.GetTempPath(), previewFile, adjustDpi, dpi, adjustJpegQuality, quality, false, false, false, true);
            FileSizeInfoText = OptimizationRunning ? Strings.OptimizationRunning : Strings.RecomputingPDFSize;
            // The polling timer is created on the first preview only. Later previews rely on that
            // same timer, which keeps firing every 2.5 seconds.
            if (timer == null)
            {
                timer = new System.Timers.Timer();
                timer.Interval = 2500;
                timer.Elapsed += new System.Timers.ElapsedEventHandler(computePreviewPDFTimer_Elapsed);
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Status text next to the size estimate. It is set both on the dispatcher and from the
        /// polling timer's thread.
        /// </summary>
        public string FileSizeInfoText
        {
            get
            {
                return _fileSizeInfoText;
            }
            set
            {
                if (value != _fileSizeInfoText)
                {
                    _fileSizeInfoText = value;
                    NotifyPropertyChanged("FileSizeInfoText");
                }
            }
        }

        /// <summary>
        /// True while a bisection is in progress, and the polling handler branches on it.
        /// CanOptimizeFileSize and CanCancelOptimization are computed from it, but callers notify
        /// them separately.
        /// </summary>
        public bool OptimizationRunning
        {
            get
            {
                return _optimizationRunning;
            }
            set
            {
                if (value != _optimizationRunning)
                {
                    _optimizationRunning = value;
                    NotifyPropertyChanged("OptimizationRunning");
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 2.5 seconds. With no preview file yet, it only shows
        /// the waiting text. Outside an optimization it reports the size in KB, e.g. 153600 bytes
        /// shows as 150 KB. During an optimization, each tick that finds a preview makes one
        /// bisection step and starts the next preview.
        /// </summary>
        private void computePreviewPDFTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            string previewFile = "preview.pdf";
            string previewPath = System.IO.Path.Combine(AppDataHelper.GetTempPath(), previewFile);
            if (System.IO.File.Exists(previewPath))
            {
                FileInfo fileInfo = new FileInfo(previewPath);
                long maxSize = MaxFileSize * 1024;
                if (OptimizationRunning)
                {
                    // The file is too large: the candidate becomes the new upper bound, and the
                    // next candidate lies halfway down to currentMin. For JPEG quality starting at
                    // 50.5 against a limit that is never met, the candidates are 25.25, 12.625,
                    // 6.31, 3.16, 1.58 and then 0.79, which ends the run as failed.
                    if (fileInfo.Length > maxSize)
                    {
                        currentMax = currentValue;
                        currentValue = currentValue - (currentMax - currentMin) / 2;
                        // Below 1 there is no setting left to try, so the run stops and reports
                        // failure. The truncated value passed to JpegQuality or Dpi is 0 here,
                        // which neither setter stores, so the previous setting stays in place.
                        if (currentValue < 1)
                        {
                            ProgressBarValue = 100;
                            FileSizeInfoText = string.Format("Size: {0:0} KB", fileInfo.Length / 1024d);
                            OptimizationRunning = false;
                            NotifyPropertyChanged("CanOptimizeFileSize");
                            NotifyPropertyChanged("CanCancelOptimization");
                            if (optimizingJpegQuality)
                            {
                                JpegQuality = (int)currentValue;
                            }
                            else
                            {
                                Dpi = (int)currentValue;
                            }
                            optimizationCounter = 0;
                            ProgressBarIsVisible = false;
                            // The message box is posted to the dispatcher because this handler
                            // does not run on the UI thread.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                string failedMessage = optimizingJpegQuality ? string.Format(Strings.OptimizationFailedJPEG, MaxFileSize) : string.Format(Strings.OptimizationFailedDPI, MaxFileSize);
                                MessageBox.Show(System.Windows.Application.Current.MainWindow, failedMessage, Strings.OptimizationFailed, MessageBoxButton.OK, MessageBoxImage.Information);
                            }));
                            return;
                        }
                        if (optimizingJpegQuality)
                        {
                            GeneratePreviewPDF(Dpi, AdjustDpi, (int)currentValue, true);
                        }
                        else
                        {
                            GeneratePreviewPDF((int)currentValue, true, JpegQuality, AdjustJpegQuality);
                        }
                        return;
                    }

                    // Reaching here means the file is no larger than the limit. The run ends when
                    // the file is under the limit by less than 5000 bytes, when the candidate has
                    // reached the top of the range, or when the integer gap between currentMax and
                    // currentValue halves to 0. E.g. with MaxFileSize 500 (512000 bytes), a
                    // 509000-byte preview ends it; so do currentMax 51 and currentValue 50, since
                    // (51 - 50) / 2 is 0 in integer division.
                    if ((fileInfo.Length < maxSize && (fileInfo.Length > maxSize - 5000L || currentValue >= max)) || ((int)currentMax - (int)currentValue) / 2 == 0)
                    {
                        string message;
                        ProgressBarValue = 100;
                        FileSizeInfoText = string.Format(Strings.Filesize + ": {0:0} KB", fileInfo.Length / 1024d);
                        OptimizationRunning = false;
                        NotifyPropertyChanged("CanOptimizeFileSize");
                        NotifyPropertyChanged("CanCancelOptimization");
                        if (optimizingJpegQuality)
                        {
                            // The value found is stored through the setter. When it differs from
                            // the current setting, the setter saves it and schedules a normal
                            // preview, which the timer then reports as a plain size now that
                            // OptimizationRunning is false.
                            JpegQuality = (int)currentValue;
                            message = string.Format(Strings.OptimizationFinishedJPEGMessage, fileInfo.Length / 1024d, JpegQuality);
                        }
                        else
                        {
                            Dpi = (int)currentValue;
                            message = string.Format(Strings.OptimizationFinishedDPIMessage, fileInfo.Length / 1024d, Dpi);
                        }
                        ProgressBarIsVisible = false;
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(System.Windows.Application.Current.MainWindow, message, Strings.OptimizationFinished, MessageBoxButton.OK, MessageBoxImage.Information);
                        }));
                        return;
                    }

                    // The file is small enough but not yet close to the limit: the candidate
                    // becomes the lower bound, and the next one lies halfway up to currentMax.
                    // E.g. 50.5 with currentMax 101 gives 75.75, tried as 75.
                    currentMin = currentValue;
                    currentValue = currentValue + (currentMax - currentMin) / 2;
                    if (optimizingJpegQuality)
                    {
                        GeneratePreviewPDF(Dpi, AdjustDpi, (int)currentValue, true);
                    }
                    else
                    {
                        GeneratePreviewPDF((int)currentValue, true, JpegQuality, AdjustJpegQuality);
                    }
                    return;
                }

                FileSizeInfoText = string.Format(Strings.Filesize + ": {0:0} KB", fileInfo.Length / 1024d);
                return;
            }
            // No preview file exists yet, either because it was just deleted for a rebuild or
            // because none could be generated.
            FileSizeInfoText = OptimizationRunning ? Strings.OptimizationRunning : Strings.RecomputingPDFSize;
        }

        /// <summary>
        /// Radio-style view flags: the getters derive from CurrentView, and the setters act only on
        /// true. Assigning false does nothing; the view switches when another flag is set true.
        /// </summary>
        public bool CurrentViewIsImageView
        {
            get
            {
                return CurrentView == EView.ImageView;
            }
            set
            {
                if (value && !CurrentViewIsImageView)
                {
                    CurrentView = EView.ImageView;
                }
            }
        }

        /// <summary>
        /// PageView is split in two by SetPageSize. With a fixed page size only this flag is true,
        /// otherwise only CurrentViewIsPageViewNoPageSize is, so exactly one of the pair holds
        /// while in PageView. Setting either one to true selects PageView.
        /// </summary>
        public bool CurrentViewIsPageView
        {
            get
            {
                return CurrentView == EView.PageView && SetPageSize;
            }
            set
            {
                if (value && !CurrentViewIsPageView)
                {
                    CurrentView = EView.PageView;
                }
            }
        }

        public bool CurrentViewIsPageViewNoPageSize
        {
            get
            {
                return CurrentView == EView.PageView && !SetPageSize;
            }
            set
            {
                if (value && !CurrentViewIsPageViewNoPageSize)
                {
                    CurrentView = EView.PageView;
                }
            }
        }

        public bool CurrentViewIsPDFOptions
        {
            get
            {
                return CurrentView == EView.PDFOptions;
            }
            set
            {
                if (value && !CurrentViewIsPDFOptions)
                {
                    CurrentView = EView.PDFOptions;
                }
            }
        }

        /// <summary>
        /// Selecting this tab asks a running layout worker to cancel before switching to ImageView;
        /// clearing the flag only stores it. This setter expects backgroundWorker to exist, i.e.
        /// Recompute must have run at least once. CancelAsync only requests cancellation and does
        /// not wait.
        /// </summary>
        public bool TabHomeSelected
        {
            get
            {
                return _tabHomeSelected;
            }
            set
            {
                if (value != _tabHomeSelected)
                {
                    _tabHomeSelected = value;
                    if (value)
                    {
                        if (backgroundWorker.IsBusy)
                        {
                            backgroundWorker.CancelAsync();
                        }
                        CurrentView = EView.ImageView;
                    }
                    NotifyPropertyChanged("TabHomeSelected");
                }
            }
        }

        /// <summary>
        /// Same pattern as TabHomeSelected, but switches to FileListView.
        /// </summary>
        public bool TabFileListViewSelected
        {
            get
            {
                return _tabFileListViewSelected;
            }
            set
            {
                if (value != _tabFileListViewSelected)
                {
                    _tabFileListViewSelected = value;
                    if (value)
                    {
                        if (backgroundWorker.IsBusy)
                        {
                            backgroundWorker.CancelAsync();
                        }
                        CurrentView = EView.FileListView;
                    }
                    NotifyPropertyChanged("TabFileListViewSelected");
                }
            }
        }

        /// <summary>
        /// Selecting the layout tab switches to PageView, whose CurrentView setter starts
        /// Recompute. That method cancels a busy worker itself, so this setter does not.
        /// </summary>
        public bool TabPageLayoutSelected
        {
            get
            {
                return _tabPageLayoutSelected;
            }
            set
            {
                if (value != _tabPageLayoutSelected)
                {
                    _tabPageLayoutSelected = value;
                    if (value)
                    {
                        CurrentView = EView.PageView;
                    }
                    NotifyPropertyChanged("TabPageLayoutSelected");
                }
            }
        }

        /// <summary>
        /// Switches to PDFOptions without touching the layout worker.
        /// </summary>
        public bool TabPDFOptionsSelected
        {
            get
            {
                return _tabPDFOptionsSelected;
            }
            set
            {
                if (value != _tabPDFOptionsSelected)
                {
                    _tabPDFOptionsSelected = value;
                    if (value)
                    {
                        CurrentView = EView.PDFOptions;
                    }
                    NotifyPropertyChanged("TabPDFOptionsSelected");
                }
            }
        }

        public double TemplateGridWidth
        {
            get
            {
                return _templateGridWidth;
            }
            set
            {
                if (value != _templateGridWidth)
                {
                    _templateGridWidth = value;
                    NotifyPropertyChanged("TemplateGridWidth");
                }
            }
        }

        /// <summary>
        /// False from the start of Recompute until its worker completes.
        /// </summary>
        public bool ControlsEnabled
        {
            get
            {
                return _controlsEnabled;
            }
            set
            {
                if (value != _controlsEnabled)
                {
                    _controlsEnabled = value;
                    NotifyPropertyChanged("ControlsEnabled");
                }
            }
        }

        /// <summary>
        /// Computed from Images.Count and the current view, so every code path that adds or removes
        /// images, or changes the view, must raise its notification itself.
        /// </summary>
        public bool HintLabelIsVisible
        {
            get
            {
                return Images.Count == 0 && (CurrentViewIsImageView || CurrentView == EView.FileListView);
            }
        }

        public bool ProgressBarIsVisible
        {
            get
            {
                return _progressBarIsVisible;
            }
            set
            {
                if (value != _progressBarIsVisible)
                {
                    _progressBarIsVisible = value;
                    NotifyPropertyChanged("ProgressBarIsVisible");
                }
            }
        }

        /// <summary>
        /// Shared by the layout worker (0 to 100 via ReportProgress) and the optimization steps;
        /// ProgressBarMaximum stays at 100.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                if (value != _progressBarValue)
                {
                    _progressBarValue = value;
                    NotifyPropertyChanged("ProgressBarValue");
                }
            }
        }

        public double ProgressBarMaximum
        {
            get
            {
                return _progressBarMaximum;
            }
            set
            {
                if (value != _progressBarMaximum)
                {
                    _progressBarMaximum = value;
                    NotifyPropertyChanged("ProgressBarMaximum");
                }
            }
        }

        public double TemplateGridHeight
        {
            get
            {
                return _templateGridHeight;
            }
            set
            {
                if (value != _templateGridHeight)
                {
                    _templateGridHeight = value;
                    NotifyPropertyChanged("TemplateGridHeight");
                }
            }
        }

        /// <summary>
        /// -1 means no selection. The setter keeps IsSelected in step: the old index, when in
        /// range, is cleared, and the new one, when in range, is set. Other images flagged through
        /// ChangeIsSelectedProperty keep their flags. Code that must move the index without these
        /// side effects writes _imagesSelectedIndex directly.
        /// </summary>
        public int ImagesSelectedIndex
        {
            get
            {
                return _imagesSelectedIndex;
            }
            set
            {
                if (value != _imagesSelectedIndex)
                {
                    if (_imagesSelectedIndex >= 0 && _imagesSelectedIndex < Images.Count)
                    {
                        Images[_imagesSelectedIndex].IsSelected = false;
                    }
                    _imagesSelectedIndex = value;
                    if (_imagesSelectedIndex >= 0 && _imagesSelectedIndex < Images.Count)
                    {
                        Images[_imagesSelectedIndex].IsSelected = true;
                    }
                    // Setting Custom first guarantees that the change to Fill raises a
                    // notification even when Fill was already active, so bindings see a zoom-mode
                    // change on every selection change.
                    SelectedImageZoomControlMode = ZoomControlModes.Custom;
                    SelectedImageZoomControlMode = ZoomControlModes.Fill;
                    NotifyPropertyChanged("ImagesSelectedIndex");
                    NotifyPropertyChanged("SelectedImages");
                    NotifyPropertyChanged("SelectedImage");
                }
            }
        }

        /// <summary>
        /// Saved as an RGB System.Drawing colour without alpha. With AutoRefresh on, a change
        /// redraws the layout and re-estimates the size.
        /// </summary>
        public System.Windows.Media.Color PageBackgroundColor
        {
            get
            {
                return _pageBackgroundColor;
            }
            set
            {
                if (value != _pageBackgroundColor)
                {
                    _pageBackgroundColor = value;
                    new Settings() { BackgroundColor = System.Drawing.Color.FromArgb(_pageBackgroundColor.R, _pageBackgroundColor.G, _pageBackgroundColor.B) }.Save();
                    if (AutoRefresh)
                    {
                        Recompute(true);
                    }
                    NotifyPropertyChanged("PageBackgroundColor");
                }
            }
        }

        public SafeObservable<ImageModel> Images { get; set; }

        /// <summary>
        /// Every command below is created on first access and then cached, pairing an action with a
        /// can-execute property.
        /// </summary>
        private RelayCommand _commandResetSettingsToDefault;
        public ICommand CommandResetSettingsToDefault
        {
            get
            {
                return _commandResetSettingsToDefault ?? (_commandResetSettingsToDefault = new RelayCommand(v => ResetSettingsToDefault(), v => CanResetSettingsToDefault));
            }
        }

        public bool CanResetSettingsToDefault { get { return true; } }

        /// <summary>
        /// Restores the defaults from Settings.Default into the properties. AutoRefresh is switched
        /// off first so the setters below do not each start a Recompute. Its default is then
        /// assigned part-way through, and at the end the value from before the reset is put back
        /// and saved again. A single Recompute with size estimation follows when the page view with
        /// a fixed page size is showing.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            
                bool oldValueForRefresh = AutoRefresh;
                
                AutoRefresh = false;

                Settings.Default.Reset();

                AdjustDpi = Settings.Default.AdjustDpi;
                Dpi = Settings.Default.Dpi;
                AdjustJpegQuality = Settings.Default.AdjustJpegQuality;
                JpegQuality = Settings.Default.JpegQuality;
                AutoRefresh = Settings.Default.AutoRefresh;
                Columns = Settings.Default.Columns;
                Rows = Settings.Default.Rows;
                PageBackgroundColor = System.Windows.Media.Colors.White;
            PageBackgroundColor = System.Windows.Media.Color.FromRgb(Settings.Default.BackgroundColor.R, Settings.Default.BackgroundColor.G, Settings.Default.BackgroundColor.B);
                ImageMargin = new Thickness(Settings.Default.ImageMarginLeft, Settings.Default.ImageMarginTop, Settings.Default.ImageMarginRight, Settings.Default.ImageMarginBottom);
                SetPageSize = Settings.Default.SetPageSize;
                CreateBookmarks = Settings.Default.CreateBookmarks;
                ShowInViewer = Settings.Default.ShowInViewer;
                PageOrientation = Settings.Default.OrientationIsPortrait ? PageOrientation.Portrait : PageOrientation.Landscape;
                SinglePDFFileIsChecked = Settings.Default.SaveSinglePDFFile;

                string defaultPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // The folder used here is the application name plus " Documents" under the
                // Personal folder, created if missing; no saved path is consulted.
                string destinationPath = System.IO.Path.Combine(defaultPath, Strings2.ApplicationName + " Documents");

                if (!System.IO.Directory.Exists(destinationPath))
                {
                    System.IO.Directory.CreateDirectory(destinationPath);
                }
                DestinationPath = destinationPath;
                DestinationFile = Settings.Default.Filename;

                // Same ordering as in Init: the field is set before SelectedPageSize, so that
                // setter finds no change.
                _currentPageSize = (PageSize)Enum.Parse(typeof(PageSize), Settings.Default.PageSize, true);
                PaperSize = PageSizeConverter.ToSize(_currentPageSize);
                SelectedPageSize = _currentPageSize.ToString();

                NotifyPropertyChanged("ImagesSelectedIndex");
                NotifyPropertyChanged("SelectedImages");
                NotifyPropertyChanged("SelectedImage");
                if (CurrentViewIsPageView)
                {
                    Recompute(true);
                }
                AutoRefresh = oldValueForRefresh;
                     
            }

        private RelayCommand _commandDonate;
        public ICommand CommandDonate
        {
            get
            {
                return _commandDonate ?? (_commandDonate = new RelayCommand(v => Donate(), v => CanDonate));
            }
        }

        public bool CanDonate { get { return true; } }

        /// <summary>
        /// Opens the donation link chosen in Init with the shell's default handler.
        /// </summary>
        public void Donate()
        {
            System.Diagnostics.Process.Start(this.donateLink);
        }

        private RelayCommand _commandGeneratePDF;
        public ICommand CommandGeneratePDF
        {
            get
            {
                return _commandGeneratePDF ?? (_commandGeneratePDF = new RelayCommand(v => GeneratePDF(), v => CanGeneratePDF));
            }
        }

        /// <summary>
        /// Requires a destination folder, a file name and at least one image. GeneratePDF checks it
        /// again, so preview generation is gated by the same rule.
        /// </summary>
        public bool CanGeneratePDF
        {
            get
            {
                return !String.IsNullOrEmpty(DestinationPath) && !String.IsNullOrEmpty(DestinationFile) && Images.Count > 0;
            }
        }

        /// <summary>
        /// A save dialog chooses the target only when AlwaysSaveAs is off and a single PDF is
        /// wanted; a false or null result aborts. With AlwaysSaveAs on, or with one file per page,
        /// DestinationPath and DestinationFile are used as they are. The three nested checks
        /// together amount to dialogResult == true.
        /// </summary>
        public void GeneratePDF()
        {
            string destinationPath = this.DestinationPath;
            string destinationFile = this.DestinationFile;
            bool? dialogResult = true;

            if (!AlwaysSaveAs && SinglePDFFileIsChecked)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "pdf";
                dlg.Filter = Strings.PDFFiles + "|*.pdf";
                dialogResult = dlg.ShowDialog();

                if (dialogResult.HasValue)
                    if (dialogResult == true)
                        if (dialogResult.Value == true)
                        {
                            destinationPath = System.IO.Path.GetDirectoryName(dlg.FileName);
                            destinationFile = System.IO.Path.GetFileName(dlg.FileName);
                        }
            }

            if (dialogResult.HasValue)
                if (dialogResult == true)
                    if (dialogResult.Value == true)
                    {
                        GeneratePDF(destinationPath, destinationFile, AdjustDpi, Dpi, AdjustJpegQuality, JpegQuality, OneFilePerPageIsChecked);
                    }
        }

        /// <summary>
        /// Returns the library's BackgroundWorker, or null when CanGeneratePDF is false or the user
        /// backs out of the overwrite prompt. That prompt appears only when AlwaysSaveAs is on, the
        /// target exists and overwriteExistingFile is false: Yes overwrites, No opens a save dialog
        /// for another name, and Cancel aborts.
        /// </summary>
        public System.ComponentModel.BackgroundWorker GeneratePDF(string destinationPath, string destinationFile, bool adjustDpi, int dpi, bool adjustJpegQuality, int quality, bool oneFilePerPage,bool showProgressDialog = true, bool openPDF = true,bool overwriteExistingFile = false)
        {
            System.ComponentModel.BackgroundWorker res = null;
            if (CanGeneratePDF)
            {
                string filename = System.IO.Path.Combine(destinationPath, destinationFile);
                if (AlwaysSaveAs && System.IO.File.Exists(filename) && !overwriteExistingFile)
                {
                    MessageBoxResult r = MessageBox.Show(string.Format(PdfSplitAndMergeWPF.Resources.Strings.AskOverwriteExistingFile,filename), PdfSplitAndMergeWPF.Resources.Strings.question, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (r == MessageBoxResult.No)
                    {
                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.Reset();
                        dlg.Filter = "PDF Files (*.pdf)|*.pdf";
                        dlg.AddExtension = true;
                        dlg.DefaultExt = "pdf";
                        dlg.FilterIndex = 1;
                        dlg.Title = "Select Destination File";
                        dlg.InitialDirectory = destinationPath;
                        dlg.OverwritePrompt = true;
                        bool? newDialogResult = dlg.ShowDialog();
                        // A null or false result from this second dialog aborts the whole
                        // generation.
                        if (!newDialogResult.HasValue || !newDialogResult.Value)
                        {
                            return null;
                        }
                        else
                        {
                            if (newDialogResult.Value)
                            {
                                filename = dlg.FileName;
                            }
                        }
                    }
                    else if (r == MessageBoxResult.Cancel)
                    {
                        return null;
                    }
                }

                NLogger.Instance.Log("Generating PDF document...", LogType.DEBUG);
                NLogger.Instance.Log("destinationPath: " + destinationPath, LogType.DEBUG);
                NLogger.Instance.Log("destinationFile: " + destinationFile, LogType.DEBUG);

                 ImageToPDFParameter parameter = new ImageToPDFParameter();     
                parameter.Columns = Columns;
                parameter.Rows = Rows;
                parameter.Margin = ImageMargin;
                
               
                
                
                parameter.PageSize = _currentPageSize;
                parameter.PageOrientation = PageOrientation;
                parameter.BackgroundColor = System.Drawing.Color.FromArgb(PageBackgroundColor.R, PageBackgroundColor.G, PageBackgroundColor.B); 
                parameter.ShowHelpGrid = showHelpGrid;



                NLogger.Instance.Log("Columns: "+Columns, LogType.DEBUG);
                NLogger.Instance.Log("Rows: "+Rows, LogType.DEBUG);
                NLogger.Instance.Log("ImageMargin: "+ImageMargin, LogType.DEBUG);
                NLogger.Instance.Log("_currentPageSize: "+_currentPageSize, LogType.DEBUG);
                NLogger.Instance.Log("PageOrientation: "+PageOrientation, LogType.DEBUG);         
        
                // DPI adjustment is honoured only with a fixed page size. Otherwise each page
                // takes its image's size (PageSizeIsImageSize), and adjustment is forced off.
                if (SetPageSize)
                {
                    parameter.AdjustDpi = adjustDpi;
                }
                else
                {
                    parameter.AdjustDpi = false;
                }
                parameter.Dpi = dpi;
                parameter.AdjustJpegQuality = adjustJpegQuality;
                parameter.JpegQuality = quality;
                parameter.CreateBookmarks = CreateBookmarks;
                parameter.CreateOnePDFFilePerPage = oneFilePerPage;
                // The viewer opens only when the option is on and the caller allows it; previews
                // pass openPDF as false.
                parameter.ShowInViewer = (ShowInViewer && openPDF);
                parameter.PageSizeIsImageSize = !SetPageSize;
           
                // Metadata is included only when MetadataViewModel has it enabled. Otherwise
                // PdfDocumentInfo is set to null, which the log below reports as no metadata.
                if (this.MetadataViewModel.MetadataIsEnabled)
                {
                    parameter.PdfDocumentInfo = this.MetadataViewModel.PdfDocumentInfo;
                }
                else
                {
                    parameter.PdfDocumentInfo = null;
                }

                NLogger.Instance.Log("Dpi: "+Dpi, LogType.DEBUG);
                NLogger.Instance.Log("JpegQuality: " + JpegQuality, LogType.DEBUG);
                NLogger.Instance.Log("CreateBookmarks: "+CreateBookmarks, LogType.DEBUG);
                NLogger.Instance.Log("CreateOnePDFFilePerPage: "+_oneFilePerPage, LogType.DEBUG);
                NLogger.Instance.Log("ShowInViewer: "+ShowInViewer, LogType.DEBUG);
                NLogger.Instance.Log("SetPageSize: "+SetPageSize, LogType.DEBUG);
                if (parameter.PdfDocumentInfo == null)
                {
                    NLogger.Instance.Log("No metadata set.", LogType.DEBUG);
                }
                else
                {
                    NLogger.Instance.Log("Title: " + parameter.PdfDocumentInfo.Title, LogType.DEBUG);
                    NLogger.Instance.Log("Author: " + parameter.PdfDocumentInfo.Author, LogType.DEBUG);
                    NLogger.Instance.Log("Subject: " + parameter.PdfDocumentInfo.Subject, LogType.DEBUG);
                    NLogger.Instance.Log("Keywords: " + parameter.PdfDocumentInfo.Keywords, LogType.DEBUG);
                }


                // Images is handed over as the live collection, together with the final file name,
                // which the overwrite dialog may have replaced.
                res = ImageToPDFLib.ImageToPDF.GeneratePDFAsync(this.Images, filename, parameter, showProgressDialog);
            }
            return res;
        }

        private string _destinationFile;
        public string DestinationFile
        {
            get
            {
                return _destinationFile;
            }
            set
            {
                if (value != _destinationFile)
                {
                    _destinationFile = value;
                    new Settings() { Filename = _destinationFile }.Save();
                    NotifyPropertyChanged("DestinationFile");
                }
            }
        }
        /// <summary>
        /// Unlike DestinationFile, this setter does not save the value; ChooseDestinationPath saves
        /// it explicitly.
        /// </summary>
        private string _destinationPath;
        public string DestinationPath
        {
            get
            {
                return _destinationPath;
            }
            set
            {
                if (value != _destinationPath)
                {
                    _destinationPath = value;
                    NotifyPropertyChanged("DestinationPath");
                }
            }
        }

        private RelayCommand _commandAddFiles;
        public ICommand CommandAddFiles
        {
            get
            {
                return _commandAddFiles ?? (_commandAddFiles = new RelayCommand(v => AddFiles(), v => CanAddFiles));
            }
        }

        public bool CanAddFiles { get { return true; } }

        /// <summary>
        /// Opens a multi-select dialog limited to JPEG, BMP, GIF, TIFF and PNG extensions, and adds
        /// the chosen files.
        /// </summary>
        public void AddFiles()
        {
            if (CanAddFiles)
            {
                // Configure open file dialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = "Image files|*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png";

                // Show open file dialog box and process result
                Nullable<bool> result = dlg.ShowDialog();
                if (result.HasValue)
                    if (result == true)
                        if (result.Value == true)
                        {
                            AddFiles(dlg.FileNames);
                        }
            }
        }

        /// <summary>
        /// Each path goes through AddFile, which checks the format, expands TIFF pages and applies
        /// the freeware limit file by file.
        /// </summary>
        public void AddFiles(string[] files)
        {
            foreach (string filename in files)
            {
                this.AddFile(filename);
            }
        }

        /// <summary>
        /// Lets outside code make bindings re-query CanPaste, which nothing in this class notifies
        /// on its own.
        /// </summary>
        public void RefreshCanPaste()
        {
            this.NotifyPropertyChanged("CanPaste");
        }

        private RelayCommand _commandPaste;
        public ICommand CommandPaste
        {
            get
            {
                return _commandPaste ?? (_commandPaste = new RelayCommand(v => Paste(), v => CanPaste));
            }
        }

        /// <summary>
        /// Clipboard access can throw, for instance when another process holds the clipboard. Any
        /// exception is swallowed and counts as nothing to paste.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                bool result = false;
                try
                {
                    result = Clipboard.ContainsFileDropList();
                }
                catch (Exception e)
                {
                    
                }
                
                
                return result;

            }
        }

        /// <summary>
        /// Pastes a file drop list, such as copied files, as images. Errors are logged and shown to
        /// the user.
        /// </summary>
        public void Paste()
        {
            try
            {
                if (CanPaste)
                {
                    if (Clipboard.ContainsFileDropList())
                    {
                        string[] files = (string[])Clipboard.GetData(DataFormats.FileDrop);
                        this.AddFiles(files);
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        private RelayCommand _switchWithPreviousPageCommand;
        public ICommand SwitchWithPreviousPageCommand
        {
            get
            {
                return _switchWithPreviousPageCommand ?? (_switchWithPreviousPageCommand = new RelayCommand(v => SwitchWithPreviousPage(), v => CanSwitchWithPreviousPage));
            }
        }

        public bool CanSwitchWithPreviousPage
        {
            get
            {
                return (ImagesSelectedIndex > 0);
            }
        }

        /// <summary>
        /// Moves the selected image one place up by removing it and reinserting it, e.g. from index
        /// 3 to index 2. The moved image keeps its IsSelected flag, so only the index field and the
        /// notifications are updated, without the setter's zoom reset.
        /// </summary>
        public void SwitchWithPreviousPage()
        {
            try
            {
                if (CanSwitchWithPreviousPage)
                {
                    int originalIndex = ImagesSelectedIndex;
                    ImageModel image = Images[originalIndex];
                    Images.RemoveAt(originalIndex);
                    Images.Insert(originalIndex - 1, image);
                    NotifyPropertyChanged("Files");
                    _imagesSelectedIndex = originalIndex - 1;
                    NotifyPropertyChanged("ImagesSelectedIndex");
                    NotifyPropertyChanged("SelectedImages");
                    NotifyPropertyChanged("SelectedImage");
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _switchWithNextPageCommand;
        public ICommand SwitchWithNextPageCommand
        {
            get
            {
                return _switchWithNextPageCommand ?? (_switchWithNextPageCommand = new RelayCommand(v => SwitchWithNextPage(), v => CanSwitchWithNextPage));
            }
        }

        /// <summary>
        /// Requires a selection with at least one image after it, e.g. index 2 of 4 images can move
        /// down, but index 3 cannot.
        /// </summary>
        public bool CanSwitchWithNextPage
        {
            get
            {
                return (ImagesSelectedIndex >= 0 && ImagesSelectedIndex < Images.Count - 1);
            }
        }

        public void SwitchWithNextPage()
        {
            try
            {
                if (CanSwitchWithNextPage)
                {
                    int originalIndex = ImagesSelectedIndex;
                    ImageModel image = Images[originalIndex];
                    Images.RemoveAt(originalIndex);
                    Images.Insert(originalIndex + 1, image);
                    NotifyPropertyChanged("Files");

                    _imagesSelectedIndex = originalIndex + 1;
                    NotifyPropertyChanged("ImagesSelectedIndex");
                    NotifyPropertyChanged("SelectedImages");
                    NotifyPropertyChanged("SelectedImage");
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _removeImageCommand;
        public ICommand RemoveImageCommand
        {
            get
            {
                return _removeImageCommand ?? (_removeImageCommand = new RelayCommand(v => RemoveImage(), v => CanRemoveImage));
            }
        }

        public bool CanRemoveImage
        {
            get
            {
                return ImagesSelectedIndex >= 0 && Images.Count > 0;
            }

        }

        /// <summary>
        /// Removes the first image whose IsSelected flag is set, which is the tracked image unless
        /// several were flagged through ChangeIsSelectedProperty. It then keeps a selection at the
        /// same position: removing index 1 of 5 selects the image that moved into slot 1, removing
        /// index 4 of 5 selects the new last image at 3, and removing the only image leaves -1.
        /// Inner exceptions are swallowed, and the hint label is refreshed either way.
        /// </summary>
        public void RemoveImage()
        {
            try
            {
                if (CanRemoveImage)
                {
                    try
                    {
                        int lastSelectedIndex = ImagesSelectedIndex;
                        if (SelectedImages.Count() > 0)
                        {
                            var image = SelectedImages.First();
                            Images.Remove(image);
                        }
                        if (lastSelectedIndex < Images.Count)
                        {
                            // The image that moved into the slot is selected even though the index
                            // stays the same, so the setter is made to see a change.
                            _imagesSelectedIndex = -1;
                            ImagesSelectedIndex = lastSelectedIndex;
                        }
                        else if (Images.Count > 0)
                        {
                            ImagesSelectedIndex = Images.Count - 1;
                        }
                        else if (Images.Count == 0)
                        {
                            ImagesSelectedIndex = -1;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    this.NotifyPropertyChanged("HintLabelIsVisible");                    
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _removeAllImagesCommand;
        public ICommand RemoveAllImagesCommand
        {
            get
            {
                return _removeAllImagesCommand ?? (_removeAllImagesCommand = new RelayCommand(v => AskRemoveAllImages(), v => CanRemoveAllImages));
            }
        }

        public bool CanRemoveAllImages
        {
            get
            {
                return Images.Count > 0;
            }

        }

        /// <summary>
        /// After confirmation, the list is emptied and the index is reset directly, since no image
        /// is left to deselect. Recompute then clears the page thumbnails; with no images, it skips
        /// the size estimate.
        /// </summary>
        public void AskRemoveAllImages()
        {
            try
            {
                if (CanRemoveAllImages)
                {
                    var result = MessageBox.Show(Strings.AskRemoveAllImages, Strings.question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        Images.Clear();
                        this._imagesSelectedIndex = -1;
                        this.NotifyPropertyChanged("HintLabelIsVisible");
                        Recompute();
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _rotateLeftCommand;
        public ICommand RotateLeftCommand
        {
            get
            {
                return _rotateLeftCommand ?? (_rotateLeftCommand = new RelayCommand(v => RotateLeft(), v => CanRotateLeft));
            }
        }

        public bool CanRotateLeft
        {
            get
            {
                return ImagesSelectedIndex > -1 && Images.Count > 0;
            }
        }

        /// <summary>
        /// The rotation is applied to the ImageModel itself. RefreshPreview re-raises SelectedImage
        /// so its bindings re-read the image; layout and size estimate are not recomputed here.
        /// </summary>
        public void RotateLeft()
        {
            try
            {
                if (CanRotateLeft)
                {
                    Images[ImagesSelectedIndex].RotateLeft();
                    this.RefreshPreview();
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _correctSkewCommand;
        public ICommand CorrectSkewCommand
        {
            get
            {
                return _correctSkewCommand ?? (_correctSkewCommand = new RelayCommand(v => CorrectSkew(), v => CanCorrectSkew));
            }
        }

        public bool CanCorrectSkew
        {
            get
            {
                return ImagesSelectedIndex > -1 && Images.Count > 0;
            }
        }

        /// <summary>
        /// Measures the skew of the selected image: the preview file is loaded, reduced to an 8-bit
        /// bitmap at the thumbnail's size and passed to GetSkewAngle, and the angle is shown in a
        /// message box. Both bitmaps are disposed once the angle is known.
        /// </summary>
        public void CorrectSkew()
        {
            try
            {
                if (CanCorrectSkew)
                {


                    System.Drawing.Bitmap source = new System.Drawing.Bitmap(this.Images[ImagesSelectedIndex].ImagePreviewFullPath);
                    System.Drawing.Bitmap bmp = ImageToPDFLib.ImageUtilities.BitmapTo8Bpp(source, (int)Images[ImagesSelectedIndex].Thumbnail.Width,(int)Images[ImagesSelectedIndex].Thumbnail.Height);
                    double angle = ImageToPDFLib.ImageUtilities.GetSkewAngle(bmp);
                    bmp.Dispose();
                    source.Dispose();
                    MessageBox.Show("Skew angle: "+angle);
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _commandOptimizeDpi;
        public ICommand CommandOptimizeDpi
        {
            get
            {
                return _commandOptimizeDpi ?? (_commandOptimizeDpi = new RelayCommand(v => OptimizeDpi(), v => CanOptimizeFileSize));
            }
        }

        private RelayCommand _commandOptimizeFileSize;
        public ICommand CommandOptimizePDFSize
        {
            get
            {
                return _commandOptimizeFileSize ?? (_commandOptimizeFileSize = new RelayCommand(v => OptimizeFileSize(), v => CanOptimizeFileSize));
            }
        }

        /// <summary>
        /// Shared by both optimize commands: it requires images and no run in progress. Because it
        /// is computed, each place that starts or ends a run raises its notification.
        /// </summary>
        public bool CanOptimizeFileSize{
            get
            {
                return Images.Count > 0 && !this.OptimizationRunning;
            }
        }

        private RelayCommand _commandCancelOptimization;
        public ICommand CommandCancelOptimization
        {
            get
            {
                return _commandCancelOptimization ?? (_commandCancelOptimization = new RelayCommand(v => CancelOptimization(), v => CanCancelOptimization));
            }
        }

        public bool CanCancelOptimization
        {
            get
            {
                return Images.Count > 0 && OptimizationRunning;
            }
        }

        /// <summary>
        /// Clearing OptimizationRunning makes the next polling tick report a plain size instead of
        /// bisecting. A normal preview with the current settings is then scheduled through the
        /// debounce timer.
        /// </summary>
        public void CancelOptimization()
        {
            try
            {
                    OptimizationRunning = false;
                    optimizationCounter = 0;
                    NotifyPropertyChanged("CanOptimizeFileSize");
                    ProgressBarIsVisible = false;
                    ProgressBarValue = 0;
                    this.GeneratePreviewPDFWithTimer();
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Starts a DPI bisection over 0 to 600 with a first candidate of 300. Each preview is
        /// built with DPI adjustment on and the current JPEG quality. AdjustJpegQuality is turned
        /// on as well; if that changes it, its setter also schedules a debounced preview.
        /// </summary>
        public void OptimizeDpi()
        {
            try
            {
                    min = 0;
                    max = 600;
                    OptimizationRunning = true;
                    optimizationCounter = 0;
                    optimizingJpegQuality = false;
                    currentMin = min;
                    currentMax = max;
                    maxSteps = 9;
                    currentValue = (max - min) / 2;
                    AdjustJpegQuality = true;
                    NotifyPropertyChanged("CanOptimizeFileSize");
                    NotifyPropertyChanged("CanCancelOptimization");
                    ProgressBarIsVisible = true;
                    ProgressBarValue = 0;
                    GeneratePreviewPDF((int)currentValue, true, JpegQuality, AdjustJpegQuality);
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Starts a JPEG-quality bisection over 0 to 101 with a first candidate of 50 (truncated
        /// from 50.5), at the current DPI setting. generatePreview is cleared around the
        /// AdjustJpegQuality assignment so its setter does not schedule an extra preview alongside
        /// the optimization's own.
        /// </summary>
        public void OptimizeFileSize()
        {
            try
            {
                    min = 0;
                    max = 101;
                    OptimizationRunning = true;
                    optimizationCounter = 0;
                    optimizingJpegQuality = true;
                    currentMin = min;
                    currentMax = max;
                    maxSteps = 7;
                    currentValue = (max - min) / 2;
                    generatePreview = false;
                    AdjustJpegQuality = true;
                    generatePreview = true;
                    NotifyPropertyChanged("CanOptimizeFileSize");
                    ProgressBarIsVisible = true;
                    ProgressBarValue = 0;
                    GeneratePreviewPDF(Dpi, AdjustDpi, (int)currentValue, true);
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _rotateRightCommand;
        public ICommand RotateRightCommand
        {
            get
            {
                return _rotateRightCommand ?? (_rotateRightCommand = new RelayCommand(v => RotateRight(), v => CanRotateRight));
            }
        }

        public bool CanRotateRight
        {
            get
            {
                return ImagesSelectedIndex > -1 && Images.Count > 0;
            }
        }

        public void RotateRight()
        {
            try
            {
                if (CanRotateRight)
                {
                    Images[ImagesSelectedIndex].RotateRight();
                    this.RefreshPreview();
                }
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshPreview()
        {
            NotifyPropertyChanged("SelectedImage");
        }

        private RelayCommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(v => Refresh(), v => CanRefresh));
            }
        }

        /// <summary>
        /// Manual refresh is offered only while AutoRefresh is off.
        /// </summary>
        public bool CanRefresh
        {
            get
            {
                return !AutoRefresh;
            }
        }

        public void Refresh()
        {
            if (
                CanRefresh
                )
            {
                Recompute();
            }
        }

        private RelayCommand _commandChooseDestinationPath;
        public ICommand CommandChooseDestinationPath
        {
            get
            {
                return _commandChooseDestinationPath ?? (_commandChooseDestinationPath = new RelayCommand(v => ChooseDestinationPath(), v => CanChooseDestinationPath));
            }
        }

        /// <summary>
        /// The destination-folder commands are enabled only when GeneratePDF() skips its save
        /// dialog, i.e. with AlwaysSaveAs on or one file per page; output then goes to
        /// DestinationPath.
        /// </summary>
        public bool CanChooseDestinationPath
        {
            get
            {
                return AlwaysSaveAs || OneFilePerPageIsChecked;
            }
        }

        /// <summary>
        /// The dialog starts from the current path. On OK, the path is stored and saved to
        /// settings, since the DestinationPath setter itself does not save. Cancelling leaves the
        /// path unchanged, and it is still logged.
        /// </summary>
        public void ChooseDestinationPath()
        {
            NLogger.Instance.Log("ChooseDestinationPath called.", LogType.DEBUG);
            try
            {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.RootFolder = Environment.SpecialFolder.MyComputer;
            dlg.SelectedPath = this.DestinationPath;
            dlg.Description = Strings.CurrentOutputPath + ": " + this.DestinationPath;
            System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                this.DestinationPath = dlg.SelectedPath;
                new Settings() { DestinationPath = this.DestinationPath }.Save();
            }
            NLogger.Instance.Log("New destination path selected: " + this.DestinationPath, LogType.INFO);
            }
            catch (Exception e)
            {
                NLogger.Instance.Log("An error occured: " + e.Message, LogType.ERROR);
                NLogger.Instance.Log(e.StackTrace, LogType.DEBUG);
                MessageBox.Show(Strings.ErrorOccured + ": " + e.Message, Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private RelayCommand _commandOpenDestinationPath;
        public ICommand CommandOpenDestinationPath
        {
            get
            {
                return _commandOpenDestinationPath ?? (_commandOpenDestinationPath = new RelayCommand(v => OpenDestinationPath(), v => CanOpenDestinationPath));
            }
        }

        public bool CanOpenDestinationPath
        {
            get
            {
                return AlwaysSaveAs || OneFilePerPageIsChecked;
            }
        }

        /// <summary>
        /// Opens the destination folder with the shell.
        /// </summary>
        public void OpenDestinationPath()
        {
            System.Diagnostics.Process.Start(this.DestinationPath);
        }

        /// <summary>
        /// The setter ignores the value it receives: any assignment, true or false, selects
        /// portrait. LandscapeIsChecked below works the same way for landscape.
        /// </summary>
        public bool PortraitIsChecked
        {
            get { return PageOrientation == PageOrientation.Portrait; }
            set
            {
                if (this.PageOrientation != PageOrientation.Portrait)
                {
                    this.PageOrientation = PageOrientation.Portrait;
                }
            }
        }

        public bool LandscapeIsChecked
        {
            get { return PageOrientation == PageOrientation.Landscape; }
            set
            {
                if (this.PageOrientation != PageOrientation.Landscape)
                {
                    this.PageOrientation = PageOrientation.Landscape;
                }
            }
        }

        private bool _adjustDpi;
        /// <summary>
        /// Saves the flag and schedules a debounced size estimate. GeneratePDF applies it only with
        /// a fixed page size.
        /// </summary>
        public bool AdjustDpi
        {
            get
            {
                return this._adjustDpi;
            }
            set
            {
                if (value != this._adjustDpi)
                {
                    this._adjustDpi = value;
                    new Settings() { AdjustDpi = this._adjustDpi }.Save();
                    GeneratePreviewPDFWithTimer();
                    NotifyPropertyChanged("AdjustDpi");
                }
            }
        }

        private int _dpi;
        /// <summary>
        /// Values of 0 or less are not stored, but the preview is still scheduled and the
        /// notification still raised, so bindings can re-read the stored DPI.
        /// </summary>
        public int Dpi
        {
            get
            {
                return this._dpi;
            }
            set
            {
                if (value != this._dpi)
                {
                    if (value > 0)
                    {
                        this._dpi = value;
                        new Settings() { Dpi = this._dpi }.Save();
                    }

                    GeneratePreviewPDFWithTimer();

                    NotifyPropertyChanged("Dpi");
                }
            }
        }

        private bool _adjustJpegQuality;
        /// <summary>
        /// Saves the flag. The debounced preview is skipped while generatePreview is false, which
        /// OptimizeFileSize uses around its own assignment.
        /// </summary>
        public bool AdjustJpegQuality
        {
            get
            {
                return this._adjustJpegQuality;
            }
            set
            {
                if (value != this._adjustJpegQuality)
                {
                    this._adjustJpegQuality = value;
                    new Settings() { AdjustJpegQuality = this._adjustJpegQuality }.Save();
                    if (generatePreview)
                    {
                        GeneratePreviewPDFWithTimer();
                    }
                    NotifyPropertyChanged("AdjustJpegQuality");
                }
            }
        }

        private int _jpegQuality;
        /// <summary>
        /// Accepts 1 to 100. A value outside that range is neither stored nor previewed; only the
        /// notification is raised.
        /// </summary>
        public int JpegQuality
        {
            get
            {
                return this._jpegQuality;
            }
            set
            {
                if (value != this._jpegQuality)
                {
                    if (value > 0 && value <= 100)
                    {
                        this._jpegQuality = value;
                        new Settings() { JpegQuality = this._jpegQuality }.Save();
                        GeneratePreviewPDFWithTimer();
                    }
                    NotifyPropertyChanged("JpegQuality");
                }
            }
        }

        private int _maxFileSize;
        /// <summary>
        /// Size limit in KB used by the optimize commands; values of 0 or less are not stored.
        /// </summary>
        public int MaxFileSize
        {
            get
            {
                return this._maxFileSize;
            }
            set
            {
                if (value != this._maxFileSize)
                {
                    if (value > 0)
                    {
                        this._maxFileSize = value;
                        new Settings() { MaxFileSize = this._maxFileSize }.Save();
                    }
                    NotifyPropertyChanged("MaxFileSize");
                }
            }
        }

        /// <summary>
        /// Debounces size estimates: every call restarts the one-second timer, so a burst of
        /// changes produces one preview a second after the last change. E.g. Rows and then Columns
        /// changed 300 ms apart give a single preview about 1.3 s after the first change. Nothing
        /// is scheduled while Images is empty.
        /// </summary>
        private System.Timers.Timer generatePreviewPDFWithTimer;
        private void GeneratePreviewPDFWithTimer()
        {
            if (this.Images.Count > 0)
            {
                if (generatePreviewPDFWithTimer == null)
                {
                    generatePreviewPDFWithTimer = new System.Timers.Timer();
                    generatePreviewPDFWithTimer.Interval = 1000; //1 second
                    generatePreviewPDFWithTimer.Elapsed += new System.Timers.ElapsedEventHandler(generatePreviewPDFWithTimer_Elapsed);
                }
                else
                {
                    generatePreviewPDFWithTimer.Stop();
                }
                generatePreviewPDFWithTimer.Start();
            }
        }

        /// <summary>
        /// Stopping the timer makes it one-shot, since a System.Timers.Timer repeats by default.
        /// The preview uses the values current when the timer fires.
        /// </summary>
        void generatePreviewPDFWithTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            generatePreviewPDFWithTimer.Stop();
            GeneratePreviewPDF(Dpi, AdjustDpi, JpegQuality, AdjustJpegQuality);
        }

        private int _columns;
        /// <summary>
        /// Values of 0 or less are ignored. An accepted change is saved, schedules a debounced size
        /// estimate and, with AutoRefresh on, also recomputes the layout.
        /// </summary>
        public int Columns
        {
            get
            {
                return this._columns;
            }
            set
            {
                if (value != this._columns)
                {
                    if (value > 0)
                    {
                        this._columns = value;
                        new Settings() { Columns = this._columns }.Save();
                         GeneratePreviewPDFWithTimer();
                        if(AutoRefresh)
                        {
                            Recompute();
                        }
                    }
                    NotifyPropertyChanged("Columns");
                }
            }
        }

        private int _rows;
        /// <summary>
        /// Same rules as Columns: only positive values are accepted; an accepted change is saved,
        /// schedules a debounced estimate, and refreshes the layout when AutoRefresh is on.
        /// </summary>
        public int Rows
        {
            get
            {
                return this._rows;
            }
            set
            {
                if (value != this._rows)
                {
                    if (value > 0)
                    {
                        this._rows = value;
                        new Settings() { Rows = this._rows }.Save();
                         GeneratePreviewPDFWithTimer();
                        if(AutoRefresh)
                        {
                            Recompute();
                        }
                    }
                    NotifyPropertyChanged("Rows");
                }
            }
        }

        private System.Windows.Thickness _imageMargin;
        /// <summary>
        /// Assigning the whole Thickness refreshes the preview and layout but does not save it; the
        /// per-side properties below save their own values.
        /// </summary>
        public System.Windows.Thickness ImageMargin
        {
            get
            {
                return this._imageMargin;
            }
            set
            {
                if (value != this._imageMargin)
                {
                    this._imageMargin = value;
                    GeneratePreviewPDFWithTimer();
                    if(AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("ImageMargin");
                }
            }
        }

        /// <summary>
        /// Writes the side straight into the _imageMargin field, because Thickness is a struct and
        /// the ImageMargin getter returns only a copy. ImageMargin is notified as well, so bindings
        /// to the whole margin update. The other three sides follow the same pattern.
        /// </summary>
        public double ImageMarginLeft
        {
            get
            {
                return this.ImageMargin.Left;
            }
            set
            {
                if (value != this.ImageMargin.Left)
                {
                    this._imageMargin.Left = value;
                    new Settings()
                    {
                        ImageMarginLeft = this._imageMargin.Left
                    }.Save();
                    GeneratePreviewPDFWithTimer();
                    if(AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("ImageMargin");
                    NotifyPropertyChanged("ImageMarginLeft");
                }
            }
        }

        public double ImageMarginTop
        {
            get
            {
                return this.ImageMargin.Top;
            }
            set
            {
                if (value != this.ImageMargin.Top)
                {
                    this._imageMargin.Top = value;
                    new Settings()
                    {
                        ImageMarginTop = this._imageMargin.Top
                    }.Save();
                    GeneratePreviewPDFWithTimer();
                    if (AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("ImageMargin");
                    NotifyPropertyChanged("ImageMarginTop");
                }
            }
        }

        public double ImageMarginRight
        {
            get
            {
                return this.ImageMargin.Right;
            }
            set
            {
                if (value != this.ImageMargin.Right)
                {
                    this._imageMargin.Right = value;
                    new Settings()
                    {
                        ImageMarginRight = this._imageMargin.Right
                    }.Save();
                     GeneratePreviewPDFWithTimer();
                    if (AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("ImageMargin");
                    NotifyPropertyChanged("ImageMarginRight");
                }
            }
        }

        public double ImageMarginBottom
        {
            get
            {
                return this.ImageMargin.Bottom;
            }
            set
            {
                if (value != this.ImageMargin.Bottom)
                {
                    this._imageMargin.Bottom = value;
                    new Settings()
                    {
                        ImageMarginBottom = this._imageMargin.Bottom
                    }.Save();
                    GeneratePreviewPDFWithTimer();
                    if (AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("ImageMargin");
                    NotifyPropertyChanged("ImageMarginBottom");
                }
            }
        }

        private bool _autoRefresh;
        /// <summary>
        /// Only saved and notified; turning it on does not recompute by itself.
        /// </summary>
        public bool AutoRefresh
        {
            get
            {
                return this._autoRefresh;
            }
            set
            {
                if (value != this._autoRefresh)
                {
                    this._autoRefresh = value;
                    new Settings() { AutoRefresh = this._autoRefresh }.Save();
                    NotifyPropertyChanged("AutoRefresh");
                }
            }
        }

        private bool _oneFilePerPage;
        /// <summary>
        /// OneFilePerPageIsChecked and SinglePDFFileIsChecked are opposite views of this one field,
        /// saved as SaveSinglePDFFile. Their setters have no change check, so every assignment
        /// saves and notifies both flags and the file-name box state.
        /// </summary>
        public bool OneFilePerPageIsChecked
        {
            get
            {
                return this._oneFilePerPage;
            }
            set
            {
                this._oneFilePerPage = value;
                new Settings() { SaveSinglePDFFile = !this._oneFilePerPage }.Save();
                NotifyPropertyChanged("OneFilePerPageIsChecked");
                NotifyPropertyChanged("SinglePDFFileIsChecked");
                NotifyPropertyChanged("TextBoxDestinationFilenameIsEnabled");
            }
        }

        public bool SinglePDFFileIsChecked
        {
            get
            {
                return !this._oneFilePerPage;
            }
            set
            {
                this._oneFilePerPage = !value;
                new Settings() { SaveSinglePDFFile = !this._oneFilePerPage }.Save();
                NotifyPropertyChanged("OneFilePerPageIsChecked");
                NotifyPropertyChanged("SinglePDFFileIsChecked");
                NotifyPropertyChanged("TextBoxDestinationFilenameIsEnabled");
            }
        }

        private bool _alwaysSaveAs;
        /// <summary>
        /// Besides saving, it notifies the computed properties that depend on it: the file-name box
        /// state and both destination-folder command checks.
        /// </summary>
        public bool AlwaysSaveAs
        {
            get
            {
                return this._alwaysSaveAs;
            }
            set
            {
                if (value != this._alwaysSaveAs)
                {
                    this._alwaysSaveAs = value;
                    new Settings() { AlwaysSaveAs = this._alwaysSaveAs }.Save();
                    NotifyPropertyChanged("AlwaysSaveAs");
                    NotifyPropertyChanged("TextBoxDestinationFilenameIsEnabled");
                    NotifyPropertyChanged("CanChooseDestinationPath");
                    NotifyPropertyChanged("CanOpenDestinationPath");
                }
            }
        }

        /// <summary>
        /// True exactly when GeneratePDF() writes to the configured destination without showing a
        /// save dialog.
        /// </summary>
        public bool TextBoxDestinationFilenameIsEnabled
        {
            get
            {
                return AlwaysSaveAs || OneFilePerPageIsChecked;
            }
        }

        private bool _createBookmarks;
        public bool CreateBookmarks
        {
            get
            {
                return this._createBookmarks;
            }
            set
            {
                if (value != this._createBookmarks)
                {
                    this._createBookmarks = value;
                    new Settings() { CreateBookmarks = this._createBookmarks }.Save();
                    NotifyPropertyChanged("CreateBookmarks");
                }
            }
        }

        private bool _showInViewer;
        public bool ShowInViewer
        {
            get
            {
                return this._showInViewer;
            }
            set
            {
                if (value != this._showInViewer)
                {
                    this._showInViewer = value;
                    new Settings() { ShowInViewer = this._showInViewer }.Save();
                    NotifyPropertyChanged("ShowInViewer");
                }
            }
        }

        public IntPtr ParentHandle { get; set; }

        /// <summary>
        /// Rebuilds the page thumbnails on a new BackgroundWorker. Pages are cleared at once, a
        /// size estimate is queued when requested and images exist, and the progress bar stays
        /// visible with controls disabled until the worker completes. A worker still busy from an
        /// earlier call is asked to cancel but not waited for; each call creates its own worker,
        /// and the field then refers to the new one.
        /// </summary>
        public void Recompute(bool estimatePdfSize =true)
        {
            if(this.PageViewModel != null)
            {
                this.PageViewModel.Pages.Clear();
            }
            if(estimatePdfSize&&Images.Count > 0)
            {
                GeneratePreviewPDF(Dpi, AdjustDpi, JpegQuality, AdjustJpegQuality);
            }
            ProgressBarValue = 0;
            ProgressBarIsVisible = true;
            ControlsEnabled = false;
            if (backgroundWorker != null)
            {
                if (backgroundWorker.IsBusy)
                {
                    System.Console.WriteLine("Cancelling BackgroundWorker For Recompute");
                    backgroundWorker.CancelAsync();
                }
            }
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            backgroundWorker.RunWorkerAsync();
            backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Ends what Recompute started: hides the progress bar and re-enables the controls.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ProgressBarIsVisible = false;
            ControlsEnabled = true;
        }

        void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ProgressBarValue = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Reporting 100 at the end fills the bar, whatever
        /// PageViewModel reported along the way.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            RecomputeDoWork();
            //Set to 100%
            backgroundWorker.ReportProgress(100);
        }

        private void IncreaseProgress()
        {
            System.Console.WriteLine("IncreaseProgress called: Value = " + ProgressBarValue);
            ProgressBarValue = ProgressBarValue + 100f / Images.Count;
        }

        /// <summary>
        /// Derives the thumbnail size from the page ratio: width/height in portrait, height/width
        /// in landscape, with PaperSize in points. For A4 (595 x 842) in portrait with
        /// TemplateGridHeight 297, the ratio is about 0.707, and thumbnails are 276 high and
        /// (int)(0.707 * 276) = 195 wide. Margins are scaled to a template of ratio * height by
        /// height. Pages are replaced only when PageViewModel returns a result.
        /// </summary>
        void RecomputeDoWork()
        {

                double pageRatio;
                if (this.PageOrientation != PageOrientation.Portrait)
                {
                    pageRatio = this.PaperSize.Height / this.PaperSize.Width;
                }
                else
                {
                    pageRatio = this.PaperSize.Width / this.PaperSize.Height;
                }

                double templateRatio = pageRatio;

                var thumbnailHeight = (int)(this.TemplateGridHeight - 21);
                var thumbnailWidth = (int)(templateRatio * (this.TemplateGridHeight - 21));

                Thickness margin = GetMarginForResolution(ImageMargin, this.PageWidthMm, this.PageHeightMm, templateRatio * this.TemplateGridHeight, this.TemplateGridHeight);
                if (this.PageViewModel != null)
                {
                    var result = this.PageViewModel.RecomputeDoWork(Images, thumbnailWidth, thumbnailHeight, Columns, Rows, margin, this.PageBackgroundColor, showHelpGrid, backgroundWorker);
                    if (result != null)
                    {
                        this.PageViewModel.Pages.Clear();

                        foreach (PdfSplitAndMergeWPF.Model.PageModel page in result)
                        {
                            this.PageViewModel.Pages.Add(page);
                        }

                    }
                }
        }

        /// <summary>
        /// Converts millimetre margins to the target size by their share of the page: each side is
        /// divided by the page width or height in mm and multiplied by the target width or height.
        /// E.g. a 10 mm left margin on a 210 mm wide page drawn 150 units wide becomes 10 / 210 *
        /// 150, about 7.14.
        /// </summary>
        private static System.Windows.Thickness GetMarginForResolution(System.Windows.Thickness marginMm, double pageWidthMm, double pageHeightMm, double resX, double resY)
        {
            double left = marginMm.Left / pageWidthMm;
            double top = marginMm.Top / pageHeightMm;
            double right = marginMm.Right / pageWidthMm;
            double bottom = marginMm.Bottom / pageHeightMm;
            return new Thickness(left * resX, top * resY, right * resX, bottom * resY);
        }

        /// <summary>
        /// Clears the size text, then applies the freeware limit. When not commercial and the list
        /// already holds Definitions.FreewareMaxFileCount images, the user is asked; Yes starts the
        /// purchase helper, and whatever the answer, this file is not added. Otherwise supported
        /// files are added and selected, and unsupported ones produce a warning.
        /// </summary>
        private void AddFile(string filename)
        {
            FileSizeInfoText = string.Empty;

            if (!IsCommercial && Images.Count >= Definitions.FreewareMaxFileCount)
            {
                var result = MessageBox.Show(Strings.FreewareMaxFileCountHintImageToPDF, Strings.Information, MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    FreewareHelper.BuyNow();
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            else
            {
                if (ImageUtilities.CheckFileFormat(filename))
                {                        
                        // All flags are cleared first, so the new image ends up as the only
                        // selected one.
                        DeselectAll();
                        // Each TIFF page becomes its own TiffImageModel with its frame index and
                        // page count. Moving ImagesSelectedIndex after each add clears the
                        // previous page's flag, so only the last page stays selected.
                        if (ImageToPDFLib.ImageUtilities.IsTifImage(filename))
                        {
                            var bitmap = new System.Drawing.Bitmap(filename);
                            int numberOfPages = bitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                            for (int i = 0; i < numberOfPages; i++)
                            {
                                TiffImageModel image = new TiffImageModel(filename, i, numberOfPages);
                                image.IsSelected = true;
                                Images.Add(image);
                                ImagesSelectedIndex = Images.Count - 1;
                            }
                            bitmap.Dispose();
                        }
                        else
                        {
                            ImageModel image = new ImageModel(filename);
                            image.IsSelected = true;
                            Images.DoAdd(image);
                            ImagesSelectedIndex = Images.Count - 1;
                        }

                        NotifyPropertyChanged("ImagesSorted");
                        NotifyPropertyChanged("HintLabelIsVisible");

                  
                }
                else
                {
                    string message = string.Format(PdfSplitAndMergeWPF.Resources.Strings.FileFormatNotSupported, filename);
                    MessageBox.Show(message, PdfSplitAndMergeWPF.Resources.Strings.Information, MessageBoxButton.OK, MessageBoxImage.Warning);
                    
                }
            }
        }

        /// <summary>
        /// Page size in points from PageSizeConverter, stored as portrait width and height, as
        /// PageWidthMm and PageHeightMm assume.
        /// </summary>
        public PdfSharp.Drawing.XSize PaperSize { get; set; }

        private PageOrientation _pageOrientation;
        /// <summary>
        /// Saved as OrientationIsPortrait. A change schedules a size estimate, recomputes when
        /// AutoRefresh is on, and notifies both radio flags.
        /// </summary>
        public PageOrientation PageOrientation
        {
            get
            {
                return this._pageOrientation;
            }
            set
            {
                if (value != this._pageOrientation)
                {
                    this._pageOrientation = value;
                    new Settings() { OrientationIsPortrait = this._pageOrientation == PageOrientation.Portrait }.Save();
                    GeneratePreviewPDFWithTimer();
                    if (AutoRefresh)
                    {
                        Recompute();
                    }
                    NotifyPropertyChanged("PageOrientation");
                    NotifyPropertyChanged("PortraitIsChecked");
                    NotifyPropertyChanged("LandscapeIsChecked");
                }


            }
        }
        private void DeselectAll()
        {
            foreach (ImageModel image in Images)
            {
                image.IsSelected = false;
            }
        }

        /// <summary>
        /// Converts points to millimetres through XUnit, e.g. A4's 595-point width is about 209.9
        /// mm. In landscape, the paper height is used instead.
        /// </summary>
        public double PageWidthMm
        {
            get
            {
                double result = 0;
                if (PageOrientation == PageOrientation.Portrait)
                {
                    result = (XUnit.FromPoint(PaperSize.Width).Millimeter);
                }
                else
                {
                    result = (XUnit.FromPoint(PaperSize.Height).Millimeter);
                }
                return result;
            }
        }

        public double PageHeightMm
        {
            get
            {
                double result = 0;
                if (PageOrientation == PageOrientation.Portrait)
                {
                    result = (XUnit.FromPoint(PaperSize.Height).Millimeter);
                }
                else
                {
                    result = (XUnit.FromPoint(PaperSize.Width).Millimeter);
                }
                return result;
            }
        }

        public string WebLink { get; set; }

        public ObservableCollection<string> PageSizes { get; set; }

        /// <summary>
        /// Chooses between a fixed paper size and pages sized to each image (see GeneratePDF).
        /// Since the two PageView flags depend on it, all view flags are re-notified.
        /// </summary>
        public bool SetPageSize
        {
            get { return this._setPageSize; }
            set
            {
                if (value != this._setPageSize)
                {
                    this._setPageSize = value;
                    new Settings { SetPageSize = _setPageSize }.Save();
                    NotifyPropertyChanged("SetPageSize");
                    NotifyPropertyChanged("CurrentViewIsImageView");
                    NotifyPropertyChanged("CurrentViewIsPageView");
                    NotifyPropertyChanged("CurrentViewIsPDFOptions");
                    NotifyPropertyChanged("CurrentViewIsPageViewNoPageSize");
                }
            }
        }



        private PageSize _currentPageSize;
        private bool _setPageSize;

        /// <summary>
        /// The setter parses case-sensitively and throws on an unknown name. A change is saved and
        /// updates PaperSize before any Recompute, so the layout uses the new size; an unchanged
        /// value does nothing, not even notify.
        /// </summary>
        public string SelectedPageSize
        {
            get
            {
                return Enum.GetName(typeof(PageSize), _currentPageSize);
            }
            set
            {
                PageSize newValue = (PageSize)Enum.Parse(typeof(PageSize), value);
                if (newValue != _currentPageSize)
                {
                    _currentPageSize = newValue;
                    new Settings { PageSize = _currentPageSize.ToString() }.Save();
                    PaperSize = PageSizeConverter.ToSize(_currentPageSize);
                    if (AutoRefresh)
                    {
                        Recompute();
                    }
                }
                
            }
        }

        /// <summary>
        /// Clears every flag first, so the index setter's own clearing step has nothing left to do
        /// when the index moves to -1.
        /// </summary>
        public void UnselectAll()
        {
            foreach (ImageModel image in this.Images)
            {
                image.IsSelected = false;
            }
            this.ImagesSelectedIndex = -1;
            
        }

        /// <summary>
        /// The ordered copy is materialised with ToList before Images is cleared, because OrderBy
        /// is evaluated lazily over Images and would otherwise read the emptied list. OrderBy and
        /// OrderByDescending are stable, so equal keys keep their current order.
        /// </summary>
        public void SortImagesBy<T>(System.Func<ImageModel,T> sortingFunction, ListSortDirection sortDirection)
        {
            if (sortDirection == ListSortDirection.Ascending)
            {
                var orderedImages = Images.OrderBy(sortingFunction).ToList();
                this.Images.Clear();
                foreach (ImageModel image in orderedImages)
                {
                    this.Images.Add(image);
                }
            }
            else
            {
                var orderedImages = Images.OrderByDescending(sortingFunction).ToList();
                this.Images.Clear();
                foreach (ImageModel image in orderedImages)
                {
                    this.Images.Add(image);
                }
            }

        }

        /// <summary>
        /// Moves the selection one step forward without raising any change notifications and
        /// without the zoom reset of the ImagesSelectedIndex setter. It does nothing at the last
        /// item, and selects the first one when none is selected.
        /// </summary>
        internal void SelectNext()
        {
            if (this.ImagesSelectedIndex < this.Images.Count - 1)
            {
                int oldIndex = this.ImagesSelectedIndex;
                if (oldIndex >= 0)
                    Images[oldIndex].IsSelected = false;
                Images[oldIndex+1].IsSelected = true;
                _imagesSelectedIndex = oldIndex + 1;
            }
        }

        /// <summary>
        /// Mirror of SelectNext: it writes the field directly, with no notifications or zoom reset,
        /// and does nothing at the first item or when nothing is selected.
        /// </summary>
        internal void SelectPrevious()
        {
            if (this.ImagesSelectedIndex > 0)
            {
                int oldIndex = this.ImagesSelectedIndex;
                Images[oldIndex].IsSelected = false;
                Images[oldIndex-1].IsSelected = true;
                _imagesSelectedIndex = oldIndex - 1;
            }
        }

        /// <summary>
        /// Raises no change notification, so changes made after the bindings read it are not
        /// announced.
        /// </summary>
        public System.Windows.Controls.Orientation ImageViewOrientation 
        { 
            get
            {
                return _imageViewOrientation;
            }
            set
            {
                _imageViewOrientation = value;
            }
        }

        /// <summary>
        /// Opens the image's original file with its default shell application. It expects a
        /// selection in range; with -1, the indexer throws.
        /// </summary>
        internal void OpenSelectedImage()
        {
            string filename = Images[ImagesSelectedIndex].ImageFileFullPath;
            if(System.IO.File.Exists(filename))
            {
                System.Diagnostics.Process.Start(filename);
            }
        }


        /// <summary>
        /// Sets the selection flag of an item coming from the view. The item is matched with ==
        /// against the list, and nothing changes if it is not an ImageModel held in Images.
        /// ImagesSelectedIndex is left alone, so several images can be flagged at once; the
        /// notifications let bindings re-read the selection.
        /// </summary>
        internal void ChangeIsSelectedProperty(object item,bool isSelected)
        {
            var image = item as ImageModel;
            if(image != null)
            {
                var matches = Images.Where(candidate => candidate == image);
                if (matches.Count() > 0)
                {
                    matches.First().IsSelected = isSelected;
                }
            }

            NotifyPropertyChanged("ImagesSelectedIndex");
            NotifyPropertyChanged("SelectedImages");
            NotifyPropertyChanged("SelectedImage");
            NotifyPropertyChanged("CanRemoveImage");
        }

        /// <summary>
        /// A lazy query over the flags, evaluated again on every enumeration, in list order.
        /// </summary>
        public IEnumerable<ImageModel> SelectedImages
        {
            get
            {
                return this.Images.Where(image => image.IsSelected);
            }
        }

        /// <summary>
        /// The first flagged image in list order, or null when none is flagged.
        /// </summary>
        public ImageModel SelectedImage
        {
            get
            {
                ImageModel image = null;
                var selectedImages = this.SelectedImages;
                if (selectedImages.Count()>0)
                {
                    image = selectedImages.First();
                }
                return image;
            }
        }

        private System.Windows.Controls.Orientation _imageViewOrientation;
        /// <summary>
        /// -1 means no image is selected. Several methods write this field directly to skip the
        /// setter's side effects.
        /// </summary>
        private int _imagesSelectedIndex = -1;
        /// <summary>
        /// Layout worker of the most recent Recompute; null until Recompute first runs.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private bool showHelpGrid;
        private WPFExtensions.Controls.ZoomControlModes _selectedImageZoomControlMode;
        /// <summary>
        /// Lets OptimizeFileSize stop the AdjustJpegQuality setter from scheduling a preview.
        /// </summary>
        private bool generatePreview = true;

        /// <summary>
        /// When false, AddFile enforces the freeware image count.
        /// </summary>
        public bool IsCommercial { get; set; }

        /// <summary>
        /// ImagesSelectedIndex toggles this from Custom to Fill on every selection change.
        /// </summary>
        public WPFExtensions.Controls.ZoomControlModes SelectedImageZoomControlMode
        {
            get
            {
                return _selectedImageZoomControlMode;
            }
            set
            {
                if (value != _selectedImageZoomControlMode)
                {
                    _selectedImageZoomControlMode = value;
                    NotifyPropertyChanged("SelectedImageZoomControlMode");
                }
            }
        }

        /// <summary>
        /// Set in Init according to the UI language and opened by Donate.
        /// </summary>
        private string donateLink;
    }
}
