/*
 * Runs the Localizer executable as a separate process and checks the options file it writes. With
 * four arguments it serializes a culture setting under a folder made from the first two arguments.
 * With three arguments it writes nothing.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace Enterprise.Tests
{
    public class LocalizerTests
    {
        // Runs Localizer.exe with the application-data folder pointed at a new temporary folder.
        static string Run(params string[] args)
        {
            string appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(appData);
            // Arguments are joined with single spaces and no quoting, so each one must be a single
            // word.
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Localizer.exe"), string.Join(" ", args))
            {
                UseShellExecute = false
            };
            // Both variables point at the same fresh folder, so the process's application-data
            // folder lands there whichever variable it reads.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = appData;
            info.EnvironmentVariables["APPDATA"] = appData;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                // A non-zero exit code fails the test before any file is looked at.
                Assert.Equal(0, process.ExitCode);
            }
            return appData;
        }

        [Fact]
        public void WritesTheOptionsFileWithFourArguments()
        {
            string appData = Run("Peldevio", "Tools", "1.2.3.4", "de-DE");
            XmlDocument doc = new XmlDocument();
            // The file is expected under appData, then the first and second arguments, named after
            // the full options type. The third argument becomes the Version in the
            // assembly-qualified type attribute, and the fourth becomes CultureName.
            doc.Load(Path.Combine(appData, "Peldevio", "Tools", "Peldevio.ApplicationFramework.Tools.Localization.LocalizationOptions.xml"));
            const string ns = "urn:Peldevio.ApplicationFramework.Serializer";
            Assert.Equal("PeldevioItem", doc.DocumentElement.Name);
            XmlElement item = (XmlElement)Assert.Single(doc.DocumentElement.ChildNodes);
            Assert.Equal("Object", item.Name);
            Assert.Equal("Peldevio.ApplicationFramework.Tools.Localization.LocalizationOptions, ToolsIde, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null",
                item.GetAttribute("type", ns));
            Assert.Equal("de-DE", item.GetAttribute("CultureName"));
        }

        [Fact]
        public void WritesNothingWithFewerArguments()
        {
            // With three arguments the process must still exit with 0, yet leave the fresh folder
            // completely empty.
            Assert.Empty(Directory.GetFileSystemEntries(Run("Peldevio", "Tools", "1.2.3.4")));
        }
    }
}
