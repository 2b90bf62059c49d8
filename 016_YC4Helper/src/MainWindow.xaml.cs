/*
 * Drives the help viewer window. On load it reads the topic tree from Helper/HelpDoc.xml into
 * DocsSource and binds it to the list, and clicking a row sends the embedded browser to that
 * topic's link. While the search box is empty and unfocused it shows a grey prompt. Each text
 * change reruns a case-insensitive search over the whole tree and stores the matches in
 * FindResultSource, with ResultCount as their number and CurrentIndex as a cursor. ShowDoc marks
 * the match at the cursor as selected and expanded and updates the counter text, and Enter moves
 * the cursor forward, wrapping back to the first match.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace YC4Helper
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 页面级变量定义
        //用于存储列表数据的变量
       //要求使用ObservableCollection变量，方便后期的数据项操作 ，增加继承
        private ObservableCollection<DocItemViewModel> DocsSource;
        /// <summary>
        /// 用于保存查询关键字的结果集合
        /// </summary>
        ObservableCollection<DocItemViewModel> FindResultSource = new ObservableCollection<DocItemViewModel>();
        //记录搜索的结果数目
        int ResultCount;
        //记录当前查找结果的游标
        int CurrentIndex;
        #endregion

        #region 初始化管理
        public MainWindow()
        {
            InitializeComponent();
        }
        #endregion
        #region 页面级业务处理
        //定义事件管理
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           //相对路径
            //调用静态方法，直接获取数据名称
            DocsSource = ReadXMLHelper.LoadXML("Helper/HelpDoc.xml");
            // Until this assignment DocsSource is null, which FindDocument treats as an empty tree
            // and reports as no match.
            DocItemList.ItemsSource = DocsSource;
        }

        private void ItemPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //单击获取此处加载的帮助文档，然后调用Web服务显示文档内容区
            //将触发此事件的Sender强制转换为StackPanel控件
            StackPanel sp = sender as StackPanel;
            //此处不能使用全面匹配
            if (sp is StackPanel)
            {
                //读取绑定的DataSource
                DocItemViewModel item = sp.DataContext as DocItemViewModel;
                // Rows whose DataContext is null or not a DocItemViewModel are ignored.
                if (item != null)
                {
                    //判断是否存在此帮助文档
                    try
                    {
                        // A topic links to a web address or to a local page, which is resolved
                        // against the working folder that Helper/HelpDoc.xml is read from.
                        // Navigation errors are swallowed, so a bad link leaves the pane
                        // unchanged.
                        Content_WebBrowser.Navigate(new Uri(new Uri(Environment.CurrentDirectory + "/"), item.LinkUrl));
                    }
                    catch (Exception)
                    {
                        //可以输出日志文件
                    }
                }
            }
        }

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The prompt text doubles as the box's empty state. The same literal must match in
            // GotFocus, LostFocus and TextChanged, or the prompt itself would be searched as a
            // key.
            if (SearchTextBox.Text == "请输入要查找的帮助文档")
            {
                SearchTextBox.Text = "";
                SearchTextBox.Foreground = new SolidColorBrush(Colors.Black);
                this.imgSearch.Visibility = Visibility.Hidden;
            }
        }

        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
          
            // Only a fully empty box gets the prompt back; whitespace stays and is searched as a
            // key.
            if (SearchTextBox.Text == "")
            {
                SearchTextBox.Text = "请输入要查找的帮助文档";
                SearchTextBox.Foreground = new SolidColorBrush(Colors.LightGray);
                this.imgSearch.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Walks the tree depth-first, testing each item before its descendants, so matches come
        /// out in display order with parent before child. The test is a lowercase substring check,
        /// so key "net" matches both "Network" and ".NET Basics". When a parent and its child both
        /// match, both are returned. A null source yields an empty collection, not null.
        /// </summary>
        private ObservableCollection<DocItemViewModel> FindDocument(string key, ObservableCollection<DocItemViewModel> source)
        {
            //定义一个变量
            ObservableCollection<DocItemViewModel> result = new ObservableCollection<DocItemViewModel>();

            //如果查询范围无效，则返回一个空的结果
            if (source == null)
            {
                return result;
            }
            //遍历每个匹配元素
            foreach (DocItemViewModel item in source)
            {
                if (item.DisplayeName.ToLower().Contains(key.ToLower()))
                {
                    result.Add(item);
                }
                //对于除根目录外，其它子目录的查找结果
                if (item.Children != null && item.Children.Count > 0)
                {
                    // Recursion descends through Children, and the nested results are copied into
                    // this level's collection, so the caller gets one flat list.
                    var childResult = FindDocument(key, item.Children);
                    foreach(var i in childResult)
                    {
                        result.Add(i);
                    }
                }
            }
            return result;
        }
  
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box and the prompt both reset the search state. Clearing the box on focus
            // and restoring the prompt on blur both change the text, so they also land here.
            if (SearchTextBox.Text == "" || SearchTextBox.Text == "请输入要查找的帮助文档")
            {
                FindResultSource = new ObservableCollection<DocItemViewModel>();
                ResultCount = 0;
                CurrentIndex = 0;
                //对于在XAML中定义的StackPanel这样的PanelxaminGrid在既有布局中显示Panel时
                //使其嵌入没有关系，那么可以使用Panel变量== null判断是否嵌入
                //但在C#程序界面中增加的上述控件，将引起NUllReference异常
                if (this.ResultPanel != null)
                {
                    //双阈判断
                    if (ResultPanel.IsLoaded)
                    {
                        //设置全局变量隐藏结果集
                        ResultPanel.Visibility = Visibility.Hidden;
                    }
                }
                // Returning here keeps FindDocument from running with an empty key, which would
                // match every item because every string contains "".
                return;
            }
             // Each search replaces the collection rather than clearing it, and the cursor
             // restarts at the first match.
             FindResultSource = FindDocument(SearchTextBox.Text, DocsSource);
            ResultCount = FindResultSource.Count;
            CurrentIndex = 0;
            ResultPanel.Visibility = Visibility.Visible;
            if (ResultCount != 0)
            {
                //首次执行时定义了FindResultSource的CurrentIndex处于第一个元素
                ShowDoc(CurrentIndex);
            }
            else
            {
                txtCurrentMsg.Text = "未找到";
            }
        }
        /// <summary>
        /// The index must fall within 0..ResultCount-1; larger values do nothing. Example: with 3
        /// matches, ShowDoc(2) marks the third one and the counter reads "3 个，共 3 个".
        /// </summary>
        private void ShowDoc(int index)
        {
            //定义保护筑，因为列表下标从0开始，所以要求当前查到的数量-1要大于最大的列表下标
            if (index > ResultCount - 1)
            {
                //结果集合加载完以后就不进行任何处理
                return;
            }
            //改变查找结果集的状态属性，触发子项加载
            FindResultSource[index].IsSelected = true;
            //由于各个根列表属性已绑定，解除了文档树范围，所以将选中的文档树进行展开
            FindResultSource[index].IsExpanded = true;

            // index is zero-based, so one is added to get the displayed position.
            txtCurrentMsg.Text = string.Format("{0} 个，共 {1} 个", index + 1, ResultCount);
        }
        #endregion

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //如果当前结果集没有查到相关数据，则不作任何快捷键的处理
            if (ResultCount == 0)
            {
                // With no matches, Enter and every other key are left unhandled here.
                return;
            }
            if (e.Key == Key.Enter)
            {
                // Example: with ResultCount 3, TextChanged starts the cursor at 0, and three
                // Enters take it to 1, 2 and 3; 3 % 3 shows the first match again. CurrentIndex
                // itself keeps growing, and only the modulo keeps ShowDoc in range.
                CurrentIndex++;
                //注意当码除法，当index查找到最大的list下标时，返回0，回到最小下标启始再继续执行
                ShowDoc(CurrentIndex%ResultCount);
            }

        }
}
}
