using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ElvoZa.BL;
using ElvoZa.DI;
using ElvoZa.Model;
using ElvoZa.Service;
using ElvoZa.Service.Impl;
using Ninject;
using PdfSharp.Pdf.IO;
using Xunit;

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
            DocumentTemplate template = new DocumentTemplate { Title = "%filename% - %author%", TitleIsEnabled = true, Author = "ACME" };

            MetadataBL.SaveMetadata(path, template);

            using (FileStream stream = File.OpenRead(path))
            {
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
            LicenseService license = Assert.IsType<LicenseService>(ServiceLocator.Kernel.Get<ILicenseService>());
            Assert.IsType<RegistryService>(license.RegistryService);
            Assert.IsType<SettingsService>(license.SettingsService);
            Assert.IsType<PasswordDialogService>(ServiceLocator.Kernel.Get<IPasswordDialogService>());
            Assert.IsType<ProcessService>(ServiceLocator.Kernel.Get<IProcessService>());
            Assert.IsType<PasswordDialogService>(new Document(MakePdf("t", "a")).PasswordDialogService);

            Assert.Equal(LicenseType.Undefined, license.GetLicenseType());
        }
    }
}
