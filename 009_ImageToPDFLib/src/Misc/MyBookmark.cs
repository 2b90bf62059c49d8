/*
 * Pairs a bookmark name with a page number, both set only in the constructor.
 */
namespace ImageToPDFLib.Misc
{
    public class MyBookmark
    {
        public MyBookmark(string name, int pageNo)
        {
            Name = name;
            PageNo = pageNo;
        }

        public string Name { get; private set; }

        public int PageNo { get; private set; }
    }
}
