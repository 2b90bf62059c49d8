/*
 * Base type of CategoryItemViewModel; three public fields, no behaviour of its own.
 */
using System.Collections.Generic;
using ImportTXT.TXTImport;

namespace ImportXML
{
    public class CategoryItem
    {
        public string itemsTXTDirPath;
        public string createid;
        public List<Item> items; 
    }
}
