/*
 * Tree node filled by XMLImporter: Parent and Children link nested categories, while leaf nodes
 * carry inline Items, file names in itemsList, and resolved TXTPaths of files found on disk.
 */
using System.Collections.Generic;
using ImportTXT.TXTImport;

namespace ImportXML
{
    public class CategoryItemViewModel : CategoryItem
    {
        public string DisplayName { get; set; }
        public string Desc { get; set; }
        public CategoryItemViewModel Parent { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<CategoryItemViewModel> Children { get; set; }
        public byte[] LogoBytes { get; set; }
        public bool ShowParticularInfo { get; set; }
        public List<string> TXTPaths { get; set; }
        public List<Item> Items { get; set; }
        public List<string> itemsList;
    }
}
