// Small replacement for the Hardcodet WPF NotifyIcon's TaskbarIcon (not served): an icon in the notification area
// (the Windows Forms NotifyIcon, shown while the element is loaded) that shows balloon tips.
using System.Drawing;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement
    {
        /// <summary>
        /// The icon is always the system application icon, since this stub has no Icon or
        /// IconSource property as Hardcodet's TaskbarIcon does.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon m_NotifyIcon = new System.Windows.Forms.NotifyIcon { Icon = SystemIcons.Application };

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            Loaded += (sender, e) => m_NotifyIcon.Visible = true;
            Unloaded += (sender, e) => m_NotifyIcon.Visible = false;
        }

        public string ToolTipText
        {
            get { return m_NotifyIcon.Text; }
            set { m_NotifyIcon.Text = value; }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            System.Windows.Forms.ToolTipIcon icon = symbol == BalloonIcon.Error ? System.Windows.Forms.ToolTipIcon.Error
                : symbol == BalloonIcon.Warning ? System.Windows.Forms.ToolTipIcon.Warning
                : symbol == BalloonIcon.Info ? System.Windows.Forms.ToolTipIcon.Info : System.Windows.Forms.ToolTipIcon.None;
            m_NotifyIcon.Visible = true;
            m_NotifyIcon.ShowBalloonTip(5000, title, message, icon);
        }
    }
}
