/*
 * Picks the UI language once per process from a per-user registry value and applies it to the
 * generated resource strings, before any window exists. At startup it then migrates user settings
 * once and shows uncaught exceptions in a message box. The static constructor runs before
 * OnStartup, so CurrentLanguage is already set when views read it.
 */
using System.Data;
using System.Windows;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Windows.Markup;

namespace ElvoZa
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Ends up as either "en-US" or "de-DE"; views read it to choose their date-picker culture.
        /// </summary>
        public static string CurrentLanguage { get; private set; }

        static App()
        {
            CurrentLanguage = "en-US";

            // A missing key or a non-string value keeps the "en-US" default. Any language not
            // starting with "en" or "de" also maps to it, so "fr-FR" becomes "en-US".
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\\\Rallavex Software\\Rallavex PDF Metadata Editor");

            if (registryKey != null)
            {
                string language = registryKey.GetValue("language") as string;

                if (language != null)
                {
                    if (language.StartsWith("en"))
                    {
                        CurrentLanguage = "en-US";
                    }
                    else if (language.StartsWith("de"))
                    {
                        CurrentLanguage = "de-DE";
                    }
                    else
                    {
                        CurrentLanguage = "en-US";
                    }
                }
                registryKey.Close();
            }

            ElvoZa.Resources.Strings.Culture = new CultureInfo(CurrentLanguage);

            // The static constructor guarantees this runs only once, since WPF rejects a second
            // metadata override for the same type. The language here comes from the thread
            // culture, not from CurrentLanguage.
            FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(
                XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ElvoZa.Properties.Settings settings = new ElvoZa.Properties.Settings();
            // The flag is cleared and saved right after Upgrade, so later launches skip the
            // upgrade.
            if (settings.CallUpgrade)
            {
                settings.Upgrade();
                settings.CallUpgrade = false;
                settings.Save();
            }

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("An unexpected error occured: " + e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is declared as object, so it is cast before its Message is read.
            var ex = (Exception)e.ExceptionObject;
            MessageBox.Show("An unexpected error occured: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
        }
    }
}
