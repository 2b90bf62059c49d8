/*
 * Builds file-system paths: random temporary PDF names in the system temp folder, and an
 * application-data folder with a temp subfolder that is created on demand. It also deletes that
 * subfolder.
 */
using System;
using System.IO;

namespace RennoVo.Misc
{
    public class PathHelper
    {
        public static String GetTempFileNameWithExtension(string extension)
        {
            // A random base name with the requested extension in the system temp folder. No file
            // is created under it.
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName()) + extension);
        }

        /// <summary>
        /// Creates the folder when it is missing, so callers always receive a directory that
        /// exists.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            string result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                         Path.Combine("Rallavex Software", "Rallavex PDF Numberer"));
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        public static string GetTempPath()
        {
            string result = Path.Combine(PathHelper.GetApplicationDataPath(), "temp");
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        public static void RemoveTempFiles()
        {
            try
            {
                // GetTempPath creates the folder if it is missing, so the Exists check below
                // normally passes.
                string path = GetTempPath();
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
