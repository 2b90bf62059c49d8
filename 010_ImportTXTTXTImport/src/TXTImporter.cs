/*
 * Reads UTF-8 text files of tagged items and, optionally, the files in a Resource folder next to
 * the first text file. Load resets Items, FormError and BinaryItems, then passes each file's lines
 * to ExtractItems. ExtractItems works as a small state machine: a line starting with one of four
 * markers opens a field, and any unmarked line is appended to the field opened last. Loaded folder
 * files go to BinaryItems as raw names and bytes, with no link to any Item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ImportTXT.TXTImport
{
    public class TXTWrapper
    {
        public List<Item> Items { get; set; }
        public List<BinaryItem> BinaryItems { get; set; }
        public int FormError { get; set; }
    }
    public class Item
    {
        public string iconPath;
        public string Name { get; set; }
        public string Body { get; set; }
        public string Desc { get; set; }
    }

    public class TXTImporter
    {
        public List<Item> Items { get; set; } // this is the property returning the items
        public List<BinaryItem> BinaryItems { get; set; }
        public int FormError { get; set; }
        private string _separator = "\r\n";

        /// <summary>
        /// A new Item starts only at a name marker, which also closes the previous item; the last
        /// item is closed after the loop. The desc, content and icon branches write to newItem
        /// without a null check, so each input must open an item with a name line before those
        /// markers.
        /// </summary>
        private List<Item> ExtractItems(string[] lines, string dirpath)
        {
            List<Item> result = new List<Item>();
            Item newItem = null;
            CurrentStep currentStep = CurrentStep.Name;

            foreach (string line in lines)
            {
                if (line.IndexOf("yunci4_item_name:") == 0)
                {
                    if (newItem != null)
                    {
                        // The prefix is added when the item closes, so icon continuation lines are
                        // joined first. An item with no icon line has a null iconPath, which
                        // concatenates as empty and gives "...\Resource\".
                        newItem.iconPath = dirpath + "\\" + newItem.iconPath;
                        result.Add(newItem);
                        newItem = null;
                    }
                    currentStep = CurrentStep.Name;
                    newItem = new Item();
                    // The value is everything after the first colon, which ends the marker. For
                    // example, "yunci4_item_name:A:B" gives "A:B".
                    int index = line.IndexOf(":") + 1;
                    newItem.Name = line.Substring(index, (line.Length - index));
                }
                else if (line.IndexOf("yunci4_item_desc:") == 0)
                {
                    currentStep = CurrentStep.Desc;
                    int index = line.IndexOf(":") + 1;
                    newItem.Desc = line.Substring(index, (line.Length - index));
                }
                else if (line.IndexOf("yunci4_item_content:") == 0)
                {
                    currentStep = CurrentStep.Content;
                    int index = line.IndexOf(":") + 1;
                    newItem.Body = line.Substring(index, (line.Length - index));
                }
                else if (line.IndexOf("yunci4_item_icon:") == 0)
                {
                    currentStep = CurrentStep.Icon;
                    int index = line.IndexOf(":") + 1;
                    newItem.iconPath = line.Substring(index, (line.Length - index));
                    
                }
                else
                {
                    // Continuation lines are joined with no separator, so "ab" followed by "cd"
                    // becomes "abcd". Lines before the first name marker are dropped because
                    // newItem is still null.
                    switch (currentStep)
                    {
                        case CurrentStep.Name:
                            if (newItem != null)
                                newItem.Name = newItem.Name + line;
                            break;
                        case CurrentStep.Desc:
                            if (newItem != null)
                                newItem.Desc = newItem.Desc + line;
                            break;
                        case CurrentStep.Content:
                            if (newItem != null)
                                newItem.Body = newItem.Body + line;
                            break;
                        case CurrentStep.Icon:
                            if (newItem != null)
                                newItem.iconPath = newItem.iconPath + line;
                            break;
                        default:
                            break;
                    }

                }
            }

            if (newItem != null)
            {
                newItem.iconPath = dirpath + "\\" + newItem.iconPath;
                result.Add(newItem);
            }
            return result;
        }

        /// <summary>
        /// Records which field unmarked lines extend. It starts as Name and is set again at every
        /// marker.
        /// </summary>
        private enum CurrentStep
        {
            Name,
            Desc,
            Content,
            Icon
        }

        public void Load(string[] fileNames, bool loadData = true)

        {
            //图片路径为第一个文件所在位置的路径+Resource路径
            string dirpath = Path.GetDirectoryName(fileNames[0]) + "\\" + "Resource";
            //防止重复load
            Items = new List<Item>();

            FormError = 0;
            BinaryItems = new List<BinaryItem>();
            foreach (string fileName in fileNames)
            {
                //按行获取文本，使用UTF-8编码来解码
                string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
                //将列表对象加到Items中
                Items.AddRange(ExtractItems(lines, dirpath));

            }

            #region 读入文件夹文件
            // With loadData false, BinaryItems stays as the empty list created above.
            if (loadData)
            {
                if (Directory.Exists(dirpath))
                {
                    BinaryItem newBinItem = null;
                    //dirpath是图片资源的文件路径
                    DirectoryInfo directoryInfo = new DirectoryInfo(dirpath);
                    // GetFiles lists only the top level of the folder, with no filter on file
                    // type. Each file is read fully into memory.
                    foreach (FileInfo fi in directoryInfo.GetFiles())
                    {
                        newBinItem = new BinaryItem();
                        newBinItem.FileName = fi.Name;
                        newBinItem.FileData = File.ReadAllBytes(fi.FullName);
                        BinaryItems.Add(newBinItem);
                    }
                }
            }
            #endregion

        }
    }

    #region 读入文件夹文件
    /// <summary>
    /// Holds one folder file: its name without the directory, and its full contents.
    /// </summary>
    public class BinaryItem
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }

    }
    #endregion
}
