/*
 * Exercises the document, metadata, service-binding and licence code with real files: PDFs that
 * MakePdf makes with PDFsharp, a template saved as XML, and the stored user settings. The static
 * constructor makes the test registry exist before any test reaches code that reads it. The trial
 * test writes the licence settings and clears them in finally, so the test that expects an
 * Undefined licence finds no key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ElvoZa.BL;
using ElvoZa.DI;
using ElvoZa.Model;
using ElvoZa.Service;
using ElvoZa.Service.Impl;
using Ninject;
using PdfSharp.Pdf.IO;
using Xunit;
using YC4Helper;

namespace Enterprise.Tests
{
    public class ElvoZaTests
    {
        // The licence check reads the registry: the test registry is set up before that.
        static ElvoZaTests()
        {
            Assert.NotNull(TemporaryRegistry.Folder);
        }

        private static string MakePdf(string title, string author)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                document.AddPage();
                document.Info.Title = title;
                document.Info.Author = author;
                document.Save(path);
            }
            return path;
        }

        [Fact]
        public void SearchAndReplaceRewritesTheMatchingMetadataOfTheFile()
        {
            string path = MakePdf("Quarterly report", "Quarterly team");
            Document document = new Document(path);
            Assert.Equal("Quarterly report", document.Title);
            Assert.Equal(1, document.PageCount);
            HashSet<string> modified = new HashSet<string>();

            // The search text is lower case and the stored texts are not, so matching ignores
            // case. The title and the author both change, the file itself is rewritten, as the
            // reopen shows, and its path is recorded.
            SearchAndReplaceBL.SearchAndReplaceInDocument(modified, document, "quarterly", "Annual");

            using (PdfSharp.Pdf.PdfDocument saved = PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly))
            {
                Assert.Equal("Annual report", saved.Info.Title);
                Assert.Equal("Annual team", saved.Info.Author);
            }
            Assert.Equal(new[] { path }, modified);
        }

        [Fact]
        public void SavedTemplatesReadBackWithTheirEnabledFields()
        {
            string path = Path.GetTempFileName();
            // Only TitleIsEnabled is set, so AuthorIsEnabled stays false while Author still keeps
            // its text; each flag and each value round-trips on its own.
            DocumentTemplate template = new DocumentTemplate { Title = "%filename% - %author%", TitleIsEnabled = true, Author = "ACME" };

            MetadataBL.SaveMetadata(path, template);

            using (FileStream stream = File.OpenRead(path))
            {
                // A plain XmlSerializer reads the file, so SaveMetadata must write the
                // serializer's form of DocumentTemplate.
                DocumentTemplate loaded = (DocumentTemplate)new XmlSerializer(typeof(DocumentTemplate)).Deserialize(stream);
                Assert.Equal("%filename% - %author%", loaded.Title);
                Assert.True(loaded.TitleIsEnabled);
                Assert.False(loaded.AuthorIsEnabled);
                Assert.Equal("ACME", loaded.Author);
            }
        }

        [Fact]
        public void TheModuleBindsTheServicesAndWithoutAKeyTheLicenceIsUndefined()
        {
            // The kernel must build LicenseService with the registry and settings services
            // injected, and Document must receive the password dialog service.
            LicenseService license = Assert.IsType<LicenseService>(ServiceLocator.Kernel.Get<ILicenseService>());
            Assert.IsType<RegistryService>(license.RegistryService);
            Assert.IsType<SettingsService>(license.SettingsService);
            Assert.IsType<PasswordDialogService>(ServiceLocator.Kernel.Get<IPasswordDialogService>());
            Assert.IsType<ProcessService>(ServiceLocator.Kernel.Get<IProcessService>());
            Assert.IsType<PasswordDialogService>(new Document(MakePdf("t", "a")).PasswordDialogService);

            Assert.Equal(LicenseType.Undefined, license.GetLicenseType());
        }

        [Fact]
        public void AWrongPasswordFailsAtOnceAndTheRightOneReadsTheTitle()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                document.AddPage();
                document.Info.Title = "Protected";
                document.SecuritySettings.UserPassword = "user";
                document.SecuritySettings.OwnerPassword = "owner";
                document.Save(path);
            }

            // A hang ends the wait without an exception.
            AggregateException wrong = Assert.Throws<AggregateException>(() => Task.Run(() => new Document(path, "wrong", null)).Wait(10000));
            // Wait wraps the task's exception in an AggregateException, so the reader's error is
            // the inner one.
            Assert.IsType<PdfReaderException>(wrong.InnerException);
            OwnerPasswordDialog dialog = new OwnerPasswordDialog();
            Document opened = new Document(path, "user", dialog);
            Assert.Equal("Protected", opened.Title);

            // Writing needs the owner password: with the user's alone the owner's is asked for.
            Assert.True(Task.Run(() => opened.Open(PdfDocumentOpenMode.Modify).Dispose()).Wait(10000));
            // The test dialog answers owner, so a single request is enough to open the file for
            // writing.
            Assert.Equal(1, dialog.Asked);
        }

        /// <summary>
        /// Counts owner-password requests and always answers owner; the plain password prompt gives
        /// null.
        /// </summary>
        private class OwnerPasswordDialog : IPasswordDialogService
        {
            public int Asked;

            public string ShowOwnerPasswordDialog(string filename)
            {
                Asked++;
                return "owner";
            }

            public string ShowPasswordDialog(string filename)
            {
                return null;
            }
        }

        // A trial whose stored start does not decrypt counts as expired: the licence check stays in force.
        [Fact]
        public void ATrialWhoseStartDoesNotDecryptHasExpired()
        {
            ElvoZa.Properties.Settings settings = new ElvoZa.Properties.Settings();
            try
            {
                // LicenseType gets a fixed stored value and TrialLicense gets text that is no
                // stored date, so the trial start cannot be decrypted.
                settings.LicenseType = "UFNLbtAB4xGCmSQPYohwmw==";
                settings.TrialLicense = "not a stored date";
                settings.Save();

                Assert.Equal(LicenseType.CommercialTrialExpired, new LicenseService().GetLicenseType());
            }
            finally
            {
                // These are cleared and saved even when the assertion fails, so later tests find
                // no licence.
                settings.LicenseType = "";
                settings.TrialLicense = "";
                settings.Save();
            }
        }

        // App.xaml of both programs has no BAML, so WPF resolves StartupUri="MainWindow.xaml" from the assembly's root.
        [Fact]
        public void TheStartupWindowOfElvoZaAndYC4HelperLiesAtTheRootOfTheirResources()
        {
            foreach (Assembly program in new[] { typeof(Document).Assembly, typeof(ReadXMLHelper).Assembly })
            {
                // WPF build output keeps compiled XAML in a resource named after the assembly plus
                // .g.resources. Its keys are lower-case paths, so mainwindow.baml without a folder
                // lies at the root.
                using (Stream stream = program.GetManifestResourceStream(program.GetName().Name + ".g.resources"))
                using (ResourceReader reader = new ResourceReader(stream))
                {
                    string[] names = reader.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key).ToArray();
                    Assert.Contains("mainwindow.baml", names);
                }
            }
        }
    }
}
