/*
 * Hosts the main ribbon window and connects it to the view models declared as XAML resources. The
 * constructor binds the page view model and the owner handle. It also sets up a non-glass layout
 * when desktop composition is unavailable. Loading extends the glass frame into the title area and
 * then runs the licence check. That check reads a registry key and the stored settings, and it may
 * show a selection dialog or end the process once the trial has run out. The other handlers
 * forward paste and refresh to the view model, push pending spin-box values into their bindings,
 * strip invalid characters from the output file name and delete the temp folder on exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ImageToPDFLib;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using PdfSplitAndMergeWPF.Misc;
using PdfSplitAndMergeWPF.Properties;
using PdfSplitAndMergeWPF.Resources;
using PdfSplitAndMergeWPF.UI;
using PdfSplitAndMergeWPF.Util;
using PdfSplitAndMergeWPF.ViewModel;
using ImageToPDFLib.UI;
using HWND = System.IntPtr;

namespace PdfSplitAndMergeWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from the window resources in the constructor; the handlers check it for null
        /// before they use it.
        /// </summary>
        MainWindowViewModel mainWindowViewModel = null;

        public MainWindow()
        {
            this.InitializeComponent();

            // FindResource throws if the key is not declared in the window or application
            // resources, so the XAML must define both view models.
            mainWindowViewModel = (MainWindowViewModel)this.FindResource("MainWindowViewModel");
            mainWindowViewModel.PageViewModel = (PageViewModel)this.FindResource("PageViewModel");
            // The native window does not exist yet in the constructor, so it is created here.
            mainWindowViewModel.ParentHandle = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();

            // When the OS is older than major version 6 or composition is off, the window gets no
            // glass. The ribbon is then pulled up over the caption area by a negative top margin
            // (for example -22 when the caption is 22 pixels high), the background becomes an
            // opaque light blue and the transparency border is hidden.
            if (System.Environment.OSVersion.Version.Major < 6 || !NonClientRegionAPI.DwmIsCompositionEnabled())
            {
                int captionHeight = System.Windows.Forms.SystemInformation.CaptionHeight;
                NLogger.Instance.Log("Window caption height: " + captionHeight, LogType.DEBUG);
                this.Ribbon.Margin = new Thickness(0, -captionHeight, 0, 0);
                this.LayoutRoot.Background = new SolidColorBrush(Color.FromRgb(0xDF, 0xE9, 0xF5));
                this.TransparencyHelpBorder.Visibility = Visibility.Collapsed;
            }

            // Gives the helper the tray icon and the status text block so it can show messages to
            // the user.
            UserInfoHelper.Instance.Init(this.notifyIcon, this.statusBarTextBlock);
        }

        private class NonClientRegionAPI
        {
            /// <summary>
            /// The field order matches the native MARGINS layout (left, right, top, bottom), which
            /// the P/Invoke call relies on.
            /// </summary>
            public struct MARGINS
            {
                public int cxLeftWidth;
                public int cxRightWidth;
                public int cyTopHeight;
                public int cyBottomHeight;
            }

            [DllImport("DwmApi.dll")]
            public static extern int DwmExtendFrameIntoClientArea(
                IntPtr hwnd,
                ref MARGINS pMarInset);

            /// <summary>
            /// With PreserveSig false, a failing HRESULT is thrown as an exception and the bool is
            /// taken from the native out parameter.
            /// </summary>
            [DllImport("dwmapi.dll", PreserveSig = false)]
            public static extern bool DwmIsCompositionEnabled();
        }

        /// <summary>
        /// Handles Ctrl+V at window level, in the preview phase, so the paste runs before focused
        /// children see the key, but only when the view model reports something pasteable.
        /// </summary>
        private void RibbonWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.V) && (Keyboard.Modifiers == ModifierKeys.Control)) // Control V
            {
                if (mainWindowViewModel != null)
                {
                    if (mainWindowViewModel.CanPaste)
                    {
                        mainWindowViewModel.Paste();
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates whether paste is possible each time the window regains focus, since the
        /// clipboard may have changed while another application was active.
        /// </summary>
        private void RibbonWindow_Activated(object sender, EventArgs e)
        {
            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.RefreshCanPaste();
            }
        }

        private void RibbonButton_Click(object sender, RoutedEventArgs e)
        {
            FreewareHelper.BuyNow();
        }

        /// <summary>
        /// Environment.Exit ends the process without raising the window's Closing event, so the
        /// temp folder must be removed here first.
        /// </summary>
        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            RemoveTempFiles();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Deletes the whole application temp directory recursively. Any failure, such as a file
        /// still in use, is ignored so that closing or exiting can go on.
        /// </summary>
        private void RemoveTempFiles()
        {
            NLogger.Instance.Log("RemoveTempFiles() called.", LogType.DEBUG);

            try
            {
                string tempPath = AppDataHelper.GetTempPath();

                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only height changes matter. A new height of 500 gives a page list height of 484.
        /// </summary>
        private void pagesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                // A page fills the height of the page view less its margin of 8 above and below.
                mainWindowViewModel.PageViewModel.ListViewPagesHeight = e.NewSize.Height - 16;
            }
        }

        private void ribbonButtonSelectScanDevice_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs once the native window exists, so the handle needed for the DWM calls is valid
        /// here.
        /// </summary>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            /// Fix buggy windows theme on some systems
            System.Windows.Forms.Application.EnableVisualStyles();

            /// Dwm extend frame for win>=vista
            if (System.Environment.OSVersion.Version.Major >= 6 && NonClientRegionAPI.DwmIsCompositionEnabled())
            {
                try
                {
                    IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                    HwndSource mainWindowSrc = HwndSource.FromHwnd(windowHandle);
                    // A fully transparent composition background lets the DWM glass show through
                    // the extended frame.
                    mainWindowSrc.CompositionTarget.BackgroundColor = Color.FromArgb(0, 0, 0, 0);

                    // Reads the device DPI from the window so the margins can be scaled from
                    // 96-DPI units to physical pixels.
                    System.Drawing.Graphics grfx = System.Drawing.Graphics.FromHwnd(windowHandle);
                    float dpiX = grfx.DpiX;
                    float dpiY = grfx.DpiY;
                    grfx.Dispose();

                    NonClientRegionAPI.MARGINS margins = new NonClientRegionAPI.MARGINS();
                    margins.cxLeftWidth = Convert.ToInt32(0 * (dpiX / 96));
                    margins.cxRightWidth = Convert.ToInt32(0 * (dpiX / 96));
                    // Only the top edge is extended. At 144 DPI, 25 * 1.5 = 37.5, which
                    // Convert.ToInt32 rounds to the even value 38.
                    margins.cyTopHeight = Convert.ToInt32(25 * (dpiX / 96));
                    margins.cyBottomHeight = Convert.ToInt32(0 * (dpiX / 96));

                    int ret = NonClientRegionAPI.DwmExtendFrameIntoClientArea(
                    mainWindowSrc.Handle, ref margins);
                }
                catch (DllNotFoundException)
                {
                    // If the DWM library cannot be loaded, an opaque white background replaces the
                    // transparent one.
                    Application.Current.MainWindow.Background = Brushes.White;
                }
            }

            CheckLicenseType();
        }

        /// <summary>
        /// Check license type (Noncommercial or trial)
        /// </summary>
        private void CheckLicenseType()
        {
            Settings settings = new Settings();
            String FREEWARE;
            String TRIAL;
            // These opaque marker strings are compared as-is against the value stored in
            // settings.LicenseType.
            FREEWARE = "yoBQHxWE4RGiHLz1RyQBmw==";
            TRIAL = "an/kIxWE4RG55731RyQBmw==";

            string tempKey = null;
            try
            {
                RegistryKey regk;

                regk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\\\Rallavex Software\\Rallavex ImageToPDF");
                if (regk != null)
                {
                    tempKey = regk.GetValue("licensekey") as string;
                }
            }
            catch (Exception)
            {
            }

            // Starts as non-commercial; only an exact match of the registry value in the next
            // block changes it.
            mainWindowViewModel.IsCommercial = false;

            try
            {
                if ((tempKey != null) && (tempKey.Equals("HJ7764ih4RGIqpANYYhwmw==")))
                {
                    mainWindowViewModel.IsCommercial = true;
                }
                else if (string.IsNullOrEmpty(settings.LicenseType))
                {
                    // On first run the user picks a mode. Mode 0 is freeware and mode 1 starts the
                    // trial and records its start time. For -1, LicenseType stays empty, so the
                    // dialog appears again on the next start.
                    int mode = ShowSelectLicenseTypeDialog();
                    if (mode == 0)
                    {
                        settings.LicenseType = FREEWARE;
                        this.Title = Strings2.ApplicationName + " - " + Strings.FreewareForNonCommercialPurposes;
                    }
                    else if (mode == 1)
                    {
                        settings.LicenseType = TRIAL;
                        this.Title = Strings2.ApplicationName + " - " + Strings.TrialForCommercialPurposes;
                        SaveTrialStartDate(settings);
                    }
                    settings.Save();
                }
                else if (settings.LicenseType.Equals(FREEWARE))
                {
                    this.Title = Strings2.ApplicationName + " - " + Strings.FreewareForNonCommercialPurposes;
                }
                else if (settings.LicenseType.Equals(TRIAL))
                {
                    // A day count below 0, which is what GetExpiredDays returns when the stored
                    // start cannot be read, is treated the same as 30 or more days.
                    long days = GetExpiredDays();
                    bool result = days >= 30;

                    if ((result) || (days < 0))
                    {
                        MessageBoxResult _result = MessageBox.Show(Strings.PurchaseNowQuestionImageToPDF, Strings.TrialLicenseExpired, MessageBoxButton.YesNo, MessageBoxImage.Question);


                        if (_result == MessageBoxResult.Yes)
                        {
                            FreewareHelper.BuyNow();
                        }

                        // The tray icon is hidden before Environment.Exit because the Closing
                        // handler, which normally hides it, does not run.
                        notifyIcon.Visibility = Visibility.Collapsed;
                        System.Environment.Exit(0);
                    }
                    else
                    {
                        // For example, 28 elapsed days give "2" with the plural text, while 29
                        // give "1" with the singular text; at 30 the branch above ends the program
                        // instead.
                        long daysLeft = 30 - days;
                        string dayLeftStr = (daysLeft == 1) ? Strings.DayLeft : Strings.DaysLeft;
                        this.Title = Strings2.ApplicationName + " - " + Strings.TrialForCommercialPurposes + " - " + daysLeft + " " + dayLeftStr;

                        // During an active trial, every buy-now ribbon element is made visible.
                        this.ribbonGroupBuyNow.Visibility = this.ribbonGroupBuyNowFileListView.Visibility = this.ribbonButtonBuyNowFileListeView.Visibility = this.ribbonButtonBuyNow.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Stores the current local time in ticks behind a fixed ten-character prefix and encrypts
        /// the result. GetExpiredDays strips those first ten characters to recover the ticks.
        /// </summary>
        private static void SaveTrialStartDate(Settings settings)
        {
            SoftwareProtection.Crypt.SimpleAES simpleAes = new SoftwareProtection.Crypt.SimpleAES();
            long ticks = DateTime.Now.Ticks;
            String value2 = "1234567890" + (ticks).ToString();
            String dateTimeStr = simpleAes.EncryptToString(value2);
            settings.TrialLicense = dateTimeStr;
            settings.Save();
        }

        /// <summary>
        /// Maps the dialog result to a mode: true gives 0 (freeware), false gives 1 (trial), and no
        /// value gives -1.
        /// </summary>
        private static int ShowSelectLicenseTypeDialog()
        {
            int selected = -1;

            SelectLicenseDialogXP slt = new SelectLicenseDialogXP();
            bool? result = slt.ShowDialog();
            if (result.HasValue)
            {
                if (result.Value)
                {
                    selected = 0;
                }
                else
                {
                    selected = 1;
                }
            }

            return selected;
        }

        /// <summary>
        /// Returns the whole days elapsed since the stored trial start. If decryption or parsing
        /// fails, the start stays at DateTime.MaxValue, the difference is hugely negative and the
        /// caller treats the trial as expired.
        /// </summary>
        private static long GetExpiredDays()
        {
            long ExpiredDays = 31;
            Settings settings = new Settings();

            DateTime trialStartDate = DateTime.MaxValue;
            String storedTrialStartDateValue = settings.TrialLicense;
            SoftwareProtection.Crypt.SimpleAES simpleAes = new SoftwareProtection.Crypt.SimpleAES();
            string decryptedValue = simpleAes.DecryptString(storedTrialStartDateValue);
            // The length must exceed 10 so that at least one digit follows the prefix.
            if ((decryptedValue != null) && (decryptedValue.Length > 10))
            {
                try
                {
                    string numStr = decryptedValue.Substring(10);
                    long ticks = long.Parse(numStr);
                    trialStartDate = new DateTime(ticks);
                }
                catch (Exception)
                {
                }
            }
            // TimeSpan.Days truncates toward zero, so 29.9 elapsed days still count as 29.
            ExpiredDays = (DateTime.Now - trialStartDate).Days;
            return ExpiredDays;
        }

        private void ribbonButtonAcquireImage_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Moving focus to the button ends editing in the spin boxes, and UpdateSource then writes
        /// their current values into the view model. The console lines print Dpi and JpegQuality
        /// before and after that write.
        /// </summary>
        private void ribbonButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("1 - mainWindowViewModel.Dpi = " + mainWindowViewModel.Dpi);
            Console.WriteLine("1 - mainWindowViewModel.JpegQuality = " + mainWindowViewModel.JpegQuality);
            this.ribbonButtonRefresh.Focus();
            intUpDownDpi.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownQuality.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            Console.WriteLine("2 - mainWindowViewModel.Dpi = " + mainWindowViewModel.Dpi);
            Console.WriteLine("2 - mainWindowViewModel.JpegQuality = " + mainWindowViewModel.JpegQuality);
        }

        /// <summary>
        /// Uses the same focus-and-UpdateSource sequence as the refresh handler, so the view model
        /// holds the values shown on screen.
        /// </summary>
        private void ribbonButtonGeneratePDF_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("1 - mainWindowViewModel.Dpi = " + mainWindowViewModel.Dpi);
            Console.WriteLine("1 - mainWindowViewModel.JpegQuality = " + mainWindowViewModel.JpegQuality);
            this.ribbonButtonGeneratePDF.Focus();
            intUpDownDpi.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownQuality.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            Console.WriteLine("2 - mainWindowViewModel.Dpi = " + mainWindowViewModel.Dpi);
            Console.WriteLine("2 - mainWindowViewModel.JpegQuality = " + mainWindowViewModel.JpegQuality);
        }

        /// <summary>
        /// Hides the tray icon so it does not stay in the notification area, then clears the temp
        /// folder.
        /// </summary>
        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            notifyIcon.Visibility = Visibility.Collapsed;
            RemoveTempFiles();
        }

        /// <summary>
        /// Removes the characters Windows forbids in file names. Each assignment to Text raises
        /// TextChanged again, and that nested call finds nothing left to strip, so the loop ends.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.textBoxDestinationFilename.Text.Contains(@"\"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace(@"\", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@"/"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace("/", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@":"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace(":", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@"*"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace("*", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@"?"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace("?", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@""""))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace(@"""", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@"<"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace("<", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@">"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace(">", "");
            }
            if (this.textBoxDestinationFilename.Text.Contains(@"|"))
            {
                this.textBoxDestinationFilename.Text = this.textBoxDestinationFilename.Text.Replace("|", "");
            }
        }

        /// <summary>
        /// Also commits the maximum file size, because the DPI optimisation reads it together with
        /// DPI and quality.
        /// </summary>
        private void ribbonButtonOptimizeDPI_Click(object sender, RoutedEventArgs e)
        {
            this.ribbonButtonOptimizeDPI.Focus();
            intUpDownMaxFileSize.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownDpi.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownQuality.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
        }

        /// <summary>
        /// Commits the same three spin-box values as the DPI optimisation handler.
        /// </summary>
        private void ribbonButtonOptimizeJpegQuality_Click(object sender, RoutedEventArgs e)
        {
            this.ribbonButtonOptimizeJpegQuality.Focus();
            intUpDownMaxFileSize.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownDpi.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
            intUpDownQuality.GetBindingExpression(Microsoft.Windows.Controls.IntegerUpDown.ValueProperty).UpdateSource();
        }

        private void ribbonButtonOptimizeDPI_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }


    }
}
