using System.Globalization;
using System.Windows;

namespace PdfSplitAndMergeWPF
{
    /// <summary>The program: its resources hold the view models that the window and the views share.</summary>
    public partial class App : Application
    {
        static App()
        {
            CurrentLanguage = CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>The user interface language, such as "de-DE".</summary>
        public static string CurrentLanguage { get; private set; }
    }
}
