/*
 * Builds paths for temporary files and for the application's data, temp and download folders. The
 * data folder is a fixed two-level subfolder of the user's roaming ApplicationData folder. Each
 * folder getter creates its folder when missing, and the temp and download getters go through
 * GetApplicationDataPath first, so the parent exists too. RemoveTempFiles deletes the temp folder
 * with everything in it.
 */
using System;
using System.IO;

namespace ImageToPDFLib.Util
{
    public class PathHelper
    {
        /// <summary>
        /// The extension argument is not used; the name always ends in ".hex". The names are
        /// random, and no file is created under them.
        /// </summary>
        public static string GetTempFileImageFileName(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "Image" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".hex");
        }

        /// <summary>
        /// The extension is appended as given, so it needs its own dot: ".png" yields a name like
        /// "abc123.png", but "png" yields "abc123png". The random name sits in the system temp
        /// folder, not the application one, and no file is created.
        /// </summary>
        public static string GetTempFileNameWithExtension(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + extension);
        }

        #region Temp Path Methods
        public static string GetApplicationDataPath()
        {
            string applicationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Rallavex Software", "Rallavex PDF Merge Console"));
            if (!Directory.Exists(applicationPath)) Directory.CreateDirectory(applicationPath);
            return applicationPath;
        }

        public static string GetTempPath()
        {
            string tempPath = Path.Combine(GetApplicationDataPath(), "temp");
            if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        public static string GetDownloadPath()
        {
            string downloadPath = Path.Combine(GetApplicationDataPath(), "download");
            if (!Directory.Exists(downloadPath)) Directory.CreateDirectory(downloadPath);
            return downloadPath;
        }

        /// <summary>
        /// GetTempPath creates the folder before it is deleted. Any failure, such as a locked file,
        /// is ignored, which can leave part of the folder behind; the next GetTempPath call
        /// recreates it.
        /// </summary>
        public static void RemoveTempFiles()
        {
            try
            {
                string tempPath = GetTempPath();
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}
