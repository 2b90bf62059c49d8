/*
 * Plain holder for a source file name with a start and end page.
 */
namespace ImageToPDFLib.Misc
{
    public class MergingSource
    {
        public string filename = null;
        public int startPage = 0;
        public int endPage = 0;
    }

}
