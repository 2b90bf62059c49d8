//定义层次显示的数据成员
namespace YC4Helper
{
    /// <summary>
    /// Holds a title and a link as two plain auto-properties with no checks.
    /// </summary>
    public class DocItem
    {
        public string DisplayeName //要显示的标题
        {
            get;
            set;
        }
        //item所能引导的帮助文件
        public string LinkUrl
        {
            get;
            set;
        }
    }
}
