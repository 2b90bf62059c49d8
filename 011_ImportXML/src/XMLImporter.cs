/*
 * Reads a category tree from an XML file and resolves the files it names relative to that file's
 * directory. Load stores that directory in dirpath, ExtractInfo turns nested Category elements
 * into view-model nodes, InsertData lists the Res folder, and InsertBaseInfo checks leaf file
 * names on disk. Along the way each step only increments the public counters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ImportTXT.TXTImport;
using System.IO;
using System.Collections.ObjectModel;

namespace ImportXML
{
    public class XMLImporter
    {
        /// <summary>
        /// Directory of the loaded XML file; every relative name is joined to it with a backslash.
        /// </summary>
        private string dirpath = string.Empty;

        public int BinaryTotalCount { get; set; }
        public int KnownItemsCount { get; set; }
        public int CategoryTotalCount { get; set; }
        public List<string> BinaryItemsPath { get; set; }
        public ObservableCollection<CategoryItemViewModel> XMLSource { get; set; }
        /// <summary>
        /// Sums tree nodes, Res files, existing leaf files and named items; e.g. two Res files, a
        /// root with two leaves, three named items and two existing files give 2+3+2+3 = 10.
        /// </summary>
        public int ProgressTotalCount { get; set; }
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Any exception, such as unparsable XML or a Category lacking a name attribute, yields
        /// false with ErrorMsg set; counters already incremented keep their values.
        /// </summary>
        public bool Load(string xmlPath)
        {
            try
            {
                XElement root = XElement.Load(xmlPath);
                dirpath = Path.GetDirectoryName(xmlPath);
                // Runs after dirpath is set, since icons and item files are read relative to it,
                // and before InsertBaseInfo, which consumes the itemsList filled here.
                ObservableCollection<CategoryItemViewModel> templist = ExtractInfo(root.Elements("Category"), null);
                InsertData();
                XMLSource = InsertBaseInfo(templist);
                // Named items were only counted during ExtractInfo, so they join the progress
                // total here.
                ProgressTotalCount += KnownItemsCount;
                return XMLSource != null;
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Works depth first, counting each node once and giving leaf nodes the listed files that
        /// exist; the result holds the same node objects in order.
        /// </summary>
        private ObservableCollection<CategoryItemViewModel> InsertBaseInfo(ObservableCollection<CategoryItemViewModel> templist)
        {
            ObservableCollection<CategoryItemViewModel> publiclist = new ObservableCollection<CategoryItemViewModel>();
            foreach (CategoryItemViewModel category in templist)
            {
                CategoryTotalCount++;
                ProgressTotalCount++;
                // itemsList exists only on leaves and is empty when every Item had a name; then
                // TXTPaths stays null.
                if (category.Children == null && category.itemsList != null && category.itemsList.Count > 0)
                {
                    category.TXTPaths = new List<string>();
                    foreach (string file_name in category.itemsList)
                    {
                        string fpath = dirpath + "\\" + file_name;
                        // Missing files are skipped silently and add nothing to progress.
                        if (File.Exists(fpath))
                        {
                            category.TXTPaths.Add(fpath);
                            ProgressTotalCount++;
                        }
                    }
                }
                // ExtractInfo only assigns non-empty Children, so this recurses into every inner
                // node.
                if (category.Children != null && category.Children.Count > 0)
                {
                    category.Children = InsertBaseInfo(category.Children);
                }
                publiclist.Add(category);
            }
            return publiclist;
        }

        /// <summary>
        /// <para>读取Res目录中的资源文件路径</para>
        /// <para>总项进度加入资源数</para>
        /// </summary>
        private void InsertData()
        {
            string resource_dir = dirpath + "\\Res";
            // Without a Res folder BinaryItemsPath stays null; only files directly inside Res are
            // listed, not subfolders.
            if (Directory.Exists(resource_dir))
            {
                BinaryItemsPath = new List<string>();
                DirectoryInfo dir = new DirectoryInfo(resource_dir);
                foreach (FileInfo fileinfo in dir.GetFiles())
                {
                    BinaryItemsPath.Add(resource_dir + "\\" + fileinfo.Name);
                    BinaryTotalCount++;
                    ProgressTotalCount++;
                }
            }
        }

        /// <summary>
        /// Tries the exact name, then .jpg, then .png appended, so icon "home" picks home.jpg over
        /// home.png; null when there is no icon or no match.
        /// </summary>
        private byte[] GetLogoBytes(string pic_name)
        {
            if (pic_name == null) return null;
            string fpath = dirpath + "\\" + pic_name;
            if (File.Exists(fpath))
                return File.ReadAllBytes(fpath);
            if (File.Exists(fpath + ".jpg"))
                return File.ReadAllBytes(fpath + ".jpg");
            if (File.Exists(fpath + ".png"))
                return File.ReadAllBytes(fpath + ".png");
            return null;
        }

        /// <summary>
        /// Builds one node per element in document order, recursing into Category children with the
        /// new node as parent; other elements with children become leaves.
        /// </summary>
        private ObservableCollection<CategoryItemViewModel> ExtractInfo(
            IEnumerable<XElement> elements, CategoryItemViewModel parent)
        {
            ObservableCollection<CategoryItemViewModel> templist =
                new ObservableCollection<CategoryItemViewModel>();
            CategoryItemViewModel insertedEntity = null;
            foreach (XElement child in elements)
            {
                // A missing name attribute makes Value throw here, aborting the whole load.
                insertedEntity = new CategoryItemViewModel()
                {
                    DisplayName = child.Attribute("name").Value,
                    Parent = parent,
                };
                insertedEntity.Desc =
                    child.Attribute("desc") != null ? child.Attribute("desc").Value : "该分类没有描述";
                insertedEntity.LogoBytes =
                    GetLogoBytes(child.Attribute("icon") != null ? child.Attribute("icon").Value : null);
                if (child.HasElements)
                {
                    // If any Category children exist, Item siblings at that level are never read.
                    if (child.Elements("Category").Count() > 0)
                    {
                        insertedEntity.Children = ExtractInfo(child.Elements("Category"), insertedEntity);
                    }
                    else
                    {
                        IEnumerable<XElement> items = child.Elements("Item");
                        if (items.Count() > 0)
                        {
                            insertedEntity.itemsList = new List<string>();
                            foreach (XElement item in items)
                            {
                                // Named items are kept inline with their text; unnamed ones only
                                // pass their file attribute on to InsertBaseInfo, and are dropped
                                // without one.
                                if (item.Attribute("name") != null)
                                {
                                    if (insertedEntity.Items == null)
                                    {
                                        insertedEntity.Items = new List<Item>();
                                    }
                                    Item newItem = new Item()
                                    {
                                        Name = item.Attribute("name").Value,
                                        Desc = item.Attribute("desc") != null ? item.Attribute("desc").Value : null,
                                        iconPath = item.Attribute("icon") != null ? dirpath + "\\" + item.Attribute("icon").Value : null
                                    };
                                    // content wins over file; with neither, Body is left unset,
                                    // and a missing file gives an empty string.
                                    if (item.Attribute("content") != null)
                                    {
                                        newItem.Body = item.Attribute("content").Value;
                                    }
                                    else if (item.Attribute("file") != null)
                                    {
                                        string fpath = dirpath + "\\" + item.Attribute("file").Value;
                                        if (File.Exists(fpath))
                                        {
                                            newItem.Body = File.ReadAllText(fpath);
                                        }
                                        else
                                        {
                                            newItem.Body = "";
                                        }
                                    }
                                    insertedEntity.Items.Add(newItem);
                                    KnownItemsCount++;
                                }
                                else
                                {
                                    string item_path = item.Attribute("file") != null ? item.Attribute("file").Value : null;
                                    if (item_path != null)
                                    {
                                        insertedEntity.itemsList.Add(item_path);
                                    }
                                }
                            }
                        }
                        // Also set when the child elements include no Item at all.
                        insertedEntity.ShowParticularInfo = true;
                    }
                }
                templist.Add(insertedEntity);
            }
            return templist;
        }
    }
}
