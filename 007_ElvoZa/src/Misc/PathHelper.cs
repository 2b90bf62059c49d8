/*
 * Resolves the program's folder under the user's roaming application data, inside a vendor folder
 * and named by Strings.ApplicationName, and also its temp subfolder. Both getters create the
 * folder when it is absent, so callers can write to the returned path at once.
 */
using System.IO;
using ElvoZa.Resources;

namespace ElvoZa.Misc
{
    public class PathHelper
    {
        public static string GetApplicationDataPath()
        {
            var applicationDataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine("Rallavex Software", Strings.ApplicationName));
            if (!Directory.Exists(applicationDataPath))
            {
                Directory.CreateDirectory(applicationDataPath);
            }
            return applicationDataPath;
        }

        public static string GetTempPath()
        {
            var tempPath = Path.Combine(GetApplicationDataPath(), "temp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            return tempPath;
        }
    }
}
