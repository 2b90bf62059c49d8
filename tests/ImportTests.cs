/*
 * Checks the two catalog importers against files written to a fresh temporary folder. The text
 * importer collects items from tagged lines and icon bytes from a Resource folder next to the
 * files. The XML importer builds a category tree with parents, children, items, icons and running
 * counts. Each test writes its own inputs, loads them, then asserts on the importer's public lists
 * and counters.
 */
using System.IO;
using System.Linq;
using ImportTXT.TXTImport;
using ImportXML;
using Xunit;

namespace Enterprise.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Gives each test its own empty folder under the system temp path, so files from one test
        /// never reach another; the folders are left behind afterwards.
        /// </summary>
        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TxtImporterReadsItemsFromEveryFileAndTheResourceFolder()
        {
            string dir = NewFolder();
            // A line with a known prefix starts or fills a field, and a line with none ("and
            // more") is expected to be appended to the previous content, giving "12:00and more".
            // Only the first colon after the prefix splits, so the name "Clock:Noon" stays whole.
            File.WriteAllLines(Path.Combine(dir, "a.txt"), new[] {
                "yunci4_item_name:Clock:Noon", "yunci4_item_desc:Time", "yunci4_item_content:12:00", "and more",
                "yunci4_item_icon:clock.png", "yunci4_item_name:Plain" });
            File.WriteAllLines(Path.Combine(dir, "b.txt"), new[] { "yunci4_item_name:Second", "yunci4_item_content:Body" });
            Directory.CreateDirectory(Path.Combine(dir, "Resource"));
            File.WriteAllBytes(Path.Combine(dir, "Resource", "clock.png"), new byte[] { 1, 2, 3 });

            TXTImporter importer = new TXTImporter();
            importer.Load(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") });

            // Expected paths are joined with backslashes. An item with no icon line still gets the
            // bare Resource folder plus a trailing separator as its iconPath.
            string resource = dir + "\\Resource";
            Assert.Equal(new[] { "Clock:Noon", "Plain", "Second" }, importer.Items.Select(i => i.Name));
            Assert.Equal("Time", importer.Items[0].Desc);
            Assert.Equal("12:00and more", importer.Items[0].Body);
            Assert.Equal(resource + "\\clock.png", importer.Items[0].iconPath);
            Assert.Equal(resource + "\\", importer.Items[1].iconPath);
            Assert.Equal("Body", importer.Items[2].Body);
            // Only clock.png exists under Resource, so exactly one binary item is expected,
            // carrying that file's name and its three bytes.
            BinaryItem binary = Assert.Single(importer.BinaryItems);
            Assert.Equal("clock.png", binary.FileName);
            Assert.Equal(new byte[] { 1, 2, 3 }, binary.FileData);

            // Loading again with false is expected to replace the earlier results rather than add
            // to them: the one item from b.txt, and an emptied binary list.
            importer.Load(new[] { Path.Combine(dir, "b.txt") }, false);
            Assert.Single(importer.Items);
            Assert.Empty(importer.BinaryItems);
        }

        [Fact]
        public void XmlImporterBuildsTheCategoryTree()
        {
            string dir = NewFolder();
            // Top holds two subcategories and Empty has none. Inline's items carry their text
            // either in attributes or in a referenced file, while Files names its items only by
            // file, and one of those files does not exist.
            File.WriteAllText(Path.Combine(dir, "catalog.xml"),
                "<Catalog><Category name='Top' desc='Top level' icon='logo'>" +
                "<Category name='Inline'><Item name='Hi' desc='Short' content='Hello' icon='hi.png'/><Item name='FromFile' file='body.txt'/></Category>" +
                "<Category name='Files'><Item file='one.txt'/><Item file='missing.txt'/></Category>" +
                "</Category><Category name='Empty'/></Catalog>");
            File.WriteAllText(Path.Combine(dir, "body.txt"), "Body text");
            File.WriteAllText(Path.Combine(dir, "one.txt"), "yunci4_item_name:One");
            File.WriteAllBytes(Path.Combine(dir, "logo.png"), new byte[] { 9 });
            Directory.CreateDirectory(Path.Combine(dir, "Res"));
            File.WriteAllBytes(Path.Combine(dir, "Res", "sound.wav"), new byte[] { 1 });

            XMLImporter importer = new XMLImporter();
            Assert.True(importer.Load(Path.Combine(dir, "catalog.xml")));

            Assert.Equal(new[] { "Top", "Empty" }, importer.XMLSource.Select(c => c.DisplayName));
            CategoryItemViewModel top = importer.XMLSource[0];
            Assert.Equal(new byte[] { 9 }, top.LogoBytes);
            Assert.Equal("Top level", top.Desc);
            CategoryItemViewModel inline = top.Children[0], files = top.Children[1];
            Assert.Same(top, inline.Parent);
            Assert.True(inline.ShowParticularInfo);
            Assert.Equal(new[] { "Hello", "Body text" }, inline.Items.Select(i => i.Body));
            Assert.Equal(dir + "\\hi.png", inline.Items[0].iconPath);
            // Items given only by a file are expected to be kept as paths in TXTPaths rather than
            // as items; missing.txt is left out because it is not on disk.
            Assert.Equal(new[] { dir + "\\one.txt" }, files.TXTPaths);
            Assert.Null(importer.XMLSource[1].Children);
            // Counts worked from the catalog: 2 known items (Hi and FromFile), 4 categories (Top,
            // Inline, Files, Empty) and 1 binary (sound.wav in Res). The progress total of 8 is
            // written as the sum 4 + 1 + 1 + 2.
            Assert.Equal(2, importer.KnownItemsCount);
            Assert.Equal(4, importer.CategoryTotalCount);
            Assert.Equal(1, importer.BinaryTotalCount);
            Assert.Equal(new[] { dir + "\\Res\\sound.wav" }, importer.BinaryItemsPath);
            Assert.Equal(4 + 1 + 1 + 2, importer.ProgressTotalCount);
        }

        [Fact]
        public void XmlImporterReportsAnUnreadableFile()
        {
            XMLImporter importer = new XMLImporter();
            // A file name in an empty folder cannot be read, so Load is expected to return false
            // and set a non-empty ErrorMsg rather than throw.
            Assert.False(importer.Load(Path.Combine(NewFolder(), "none.xml")));
            Assert.False(string.IsNullOrEmpty(importer.ErrorMsg));
        }
    }
}
