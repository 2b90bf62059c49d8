/*
 * Checks the tree that ReadXMLHelper.LoadXML builds from DocItem elements, using the shipped
 * HelpDoc.xml, a small nested file, and an item that has no link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using YC4Helper;

namespace Enterprise.Tests
{
    public class HelpDocTests
    {
        [Fact]
        public void ShippedHelpDocLoadsAsATreeWhosePagesExist()
        {
            // HelpDoc.xml lies in a Helper folder, but each LinkUrl is resolved from the output
            // folder itself.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var roots = ReadXMLHelper.LoadXML(Path.Combine(folder, "Helper", "HelpDoc.xml"));

            Assert.Equal(2, roots.Count);
            DocItemViewModel start = roots[0];
            Assert.Null(start.Parent);
            Assert.Equal(2, start.Children.Count);
            DocItemViewModel import = start.Children[1];
            Assert.Same(start, import.Parent);
            Assert.Equal(2, import.Children.Count);
            Assert.Same(import, import.Children[0].Parent);
            Assert.Empty(roots[1].Children);

            var all = new List<DocItemViewModel>();
            Action<IEnumerable<DocItemViewModel>> walk = null;
            // The recursive walk collects items at every depth; each must link to an existing
            // file, and the failure message is its LinkUrl.
            walk = items => { foreach (var item in items) { all.Add(item); walk(item.Children); } };
            walk(roots);
            Assert.All(all, item => Assert.True(File.Exists(Path.Combine(folder, item.LinkUrl)), item.LinkUrl));
        }

        [Fact]
        public void ExpandingANestedTopicExpandsItsParentsWithNotifications()
        {
            string path = Path.GetTempFileName();
            // DisplayeName is the attribute name as the loader reads it; C links to a web address,
            // so loading does not require the linked files to exist.
            File.WriteAllText(path, "<Docs><DocItem DisplayeName='A' LinkUrl='a.html'><DocItem DisplayeName='B' LinkUrl='b.html'>" +
                "<DocItem DisplayeName='C' LinkUrl='http://localhost/c'/></DocItem></DocItem></Docs>");
            DocItemViewModel a = ReadXMLHelper.LoadXML(path)[0];
            DocItemViewModel c = a.Children[0].Children[0];
            var changed = new List<string>();
            a.PropertyChanged += (s, e) => changed.Add("A." + e.PropertyName);
            c.PropertyChanged += (s, e) => changed.Add("C." + e.PropertyName);

            c.IsSelected = true;
            c.IsExpanded = true;

            Assert.True(a.IsExpanded);
            Assert.True(a.Children[0].IsExpanded);
            Assert.False(a.IsSelected);
            // C notifies before A, A reports only IsExpanded, and B, though it is expanded, is not
            // watched.
            Assert.Equal(new[] { "C.IsSelected", "C.IsExpanded", "A.IsExpanded" }, changed);
        }

        [Fact]
        public void ADocItemWithoutLinkUrlFailsToLoad()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<Docs><DocItem DisplayeName='A'/></Docs>");
            Assert.Throws<NullReferenceException>(() => ReadXMLHelper.LoadXML(path));
        }
    }
}
