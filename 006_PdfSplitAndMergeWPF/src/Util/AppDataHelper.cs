using System;
using System.IO;

namespace PdfSplitAndMergeWPF.Util
{
    public static class AppDataHelper
    {
        /// <summary>The program's folder for temporary files (previews, size estimates), created when missing.</summary>
        public static string GetTempPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rallavex Software", "Rallavex ImageToPDF", "temp");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
