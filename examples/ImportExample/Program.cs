/*
 * Reads the files named on the command line and prints what it found. A first argument ending in
 * .xml, in any letter case, is loaded as a catalogue; otherwise every argument is loaded as a text
 * item file. For a catalogue it prints the totals, then walks the category tree depth first, and
 * finally lists the resource paths. Exit codes are 1 for usage, 2 for a failed catalogue load, and
 * 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportTXT.TXTImport;
using ImportXML;

namespace ImportExample
{
    /// <summary>
    /// Example caller of the import libraries: loads the .xml catalogue or the .txt item files named on
    /// the command line and prints what was read.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ImportExample <catalog.xml> | <items1.txt> [<items2.txt> ...]");
                return 1;
            }
            // Only the first argument decides the route, so "a.XML b.txt" takes the catalogue
            // branch and never reads b.txt.
            if (args[0].EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                XMLImporter importer = new XMLImporter();
                if (!importer.Load(args[0]))
                {
                    Console.WriteLine("error: " + importer.ErrorMsg);
                    return 2;
                }
                Console.WriteLine("categories: {0}, known items: {1}, binary files: {2}, progress total: {3}",
                    importer.CategoryTotalCount, importer.KnownItemsCount, importer.BinaryTotalCount, importer.ProgressTotalCount);
                PrintCategories(importer.XMLSource, "");
                // A null path list is replaced by an empty one, so the loop just prints nothing.
                foreach (string path in importer.BinaryItemsPath ?? new List<string>())
                    Console.WriteLine("resource: " + path);
                return 0;
            }
            // The text route does not check Load's result, so it always exits with 0.
            TXTImporter txt = new TXTImporter();
            txt.Load(args);
            PrintItems(txt.Items, "");
            foreach (BinaryItem binary in txt.BinaryItems)
                Console.WriteLine("resource: {0} ({1} bytes)", binary.FileName, binary.FileData.Length);
            return 0;
        }

        /// <summary>
        /// Each nesting level adds two spaces to the indent: a category's items use indent plus
        /// two, and its text-file items use indent plus four.
        /// </summary>
        static void PrintCategories(IEnumerable<CategoryItemViewModel> categories, string indent)
        {
            foreach (CategoryItemViewModel category in categories)
            {
                Console.WriteLine("{0}[{1}] {2} (logo: {3} bytes)", indent, category.DisplayName, category.Desc,
                    category.LogoBytes == null ? 0 : category.LogoBytes.Length);
                if (category.Items != null)
                    PrintItems(category.Items, indent + "  ");
                if (category.TXTPaths != null)
                {
                    foreach (string path in category.TXTPaths)
                        Console.WriteLine("{0}  txt: {1}", indent, path);
                    // A fresh importer is made for each category that has a path list, but it only
                    // loads when the list holds at least one path.
                    TXTImporter txt = new TXTImporter();
                    if (category.TXTPaths.Count > 0)
                    {
                        txt.Load(category.TXTPaths.ToArray(), false);
                        PrintItems(txt.Items, indent + "    ");
                    }
                }
                if (category.Children != null)
                    PrintCategories(category.Children, indent + "  ");
            }
        }

        static void PrintItems(IEnumerable<Item> items, string indent)
        {
            foreach (Item item in items)
                Console.WriteLine("{0}- {1} | {2} | {3} | icon {4}", indent, item.Name, item.Desc, item.Body, item.iconPath);
        }
    }
}
