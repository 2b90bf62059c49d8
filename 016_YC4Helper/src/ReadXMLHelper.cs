/*
 * Reads and writes the help topic tree as nested DocItem elements, each carrying DisplayeName and
 * LinkUrl attributes. LoadXML loads a file and hands the root's DocItem children to ExtractInfo.
 * ExtractInfo turns each element into a DocItemViewModel, recurses into nested DocItem elements
 * and links every node to its parent. CreateCategories writes a fixed three-level sample tree of
 * the same shape to a file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections.ObjectModel;
//定义类，该类的每个方法都实现一个静态调用，方便外界的程序调用
namespace YC4Helper
{
    public class ReadXMLHelper
    {
        public static void CreateCategories()
        {
            string xmlpath = @"d:\website.xml";

            // The nesting of XElement arguments mirrors the tree: the second item holds a child,
            // which in turn holds a grandchild.
            XElement categories =
                new XElement("Categories",
                             new XElement("DocItem",
                                  new XAttribute("LinkUrl", "http://www.personal-site.example"),
                                  new XAttribute("DisplayeName", "个人网站")
                                  ),
                             new XElement("DocItem",
                                  new XAttribute("LinkUrl", "http://www.google.co.uk"),
                                  new XAttribute("DisplayeName", "搜索引擎"),
                                  new XElement("DocItem",
                                       new XAttribute("LinkUrl", "http://www.baidu.com"),
                                       new XAttribute("DisplayeName", "谷歌"),
                                       new XElement("DocItem",
                                            new XAttribute("LinkUrl", "http://www.baidu.com"),
                                            new XAttribute("DisplayeName", "搜索引擎的儿子百度是也")
                                            )
                                       )

                                  )


                             );

            categories.Save(xmlpath);
        }
        //定义一个静态方法，加载路径下的内容到ObservableCollection<DocItemViewModel>里面
        public static ObservableCollection<DocItemViewModel> LoadXML(string path)
        {
            //根据指定路径读取XML文件
            XElement element = XElement.Load(path);
            //从XML文件中抽取数据
            ObservableCollection<DocItemViewModel> data = ExtractInfo(element.Elements("DocItem"), null);
            //返回数据
            return data;
        }
        //从XML文件中解析数据到ObservableCollection<DocItemViewModel>对象里面
        private static ObservableCollection<DocItemViewModel> ExtractInfo(IEnumerable<XElement> elements, DocItemViewModel parent)
        {
            ObservableCollection<DocItemViewModel> items = new ObservableCollection<DocItemViewModel>();
            DocItemViewModel item = null;

            foreach (var node in elements)
            {
                item = new DocItemViewModel();
                // Attribute returns null when the attribute is absent, so an element lacking
                // DisplayeName or LinkUrl stops the whole load with a NullReferenceException.
                item.DisplayeName = node.Attribute("DisplayeName").Value;
                item.LinkUrl = node.Attribute("LinkUrl").Value;
                item.Parent = parent;

                // Children is assigned here only for elements that have child elements. An element
                // whose children are all non-DocItem gets an empty collection.
                if (node.HasElements)
                {
                    item.Children = ExtractInfo(node.Elements("DocItem"), item);
                }

                items.Add(item);
            }

            return items;
        }
    }
}
