/*
 * Lazily created single instance that shows user messages in a taskbar balloon or a status-bar
 * text block. Init stores the two targets and must run before messages can appear. Until then,
 * balloon calls do nothing and status text goes to the console instead.
 */
using System;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;

namespace ImageToPDFLib.UI
{
    public class UserInfoHelper
    {
        private static UserInfoHelper instance;

        private TaskbarIcon notifyIcon = null;
        private TextBlock statusBarTextBlock = null;

        #region Singleton
        private UserInfoHelper() { }

        public static UserInfoHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserInfoHelper();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>The program's name, the title of balloon tips that have none of their own.</summary>
        public string ApplicationName { get; set; }

        public void Init(TaskbarIcon notifyIcon, TextBlock statusBarTextBlock)
        {
            this.notifyIcon = notifyIcon;
            this.statusBarTextBlock = statusBarTextBlock;
        }

        /// <summary>
        /// Messages of 250 characters or more are cut to their first 250 and marked with "[...]".
        /// For example, a 300-character message shows 250 characters plus the marker, 255 in all. A
        /// null message throws when notifyIcon is set.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon balloonIcon = BalloonIcon.Info)
        {
            if (notifyIcon != null)
            {
                if (message.Length >= 250)
                {
                    message = message.Substring(0, 250) + "[...]";                    
                }
                notifyIcon.ShowBalloonTip(title, message, balloonIcon);
            }
        }

        /// <summary>
        /// Behaves like the titled overload but uses ApplicationName as the title, which stays null
        /// until it is set.
        /// </summary>
        public void ShowBalloonTip(string message, BalloonIcon balloonIcon = BalloonIcon.Info)
        {
            var title = ApplicationName;
            if (notifyIcon != null)
            {
                if (message.Length >= 250)
                {
                    message = message.Substring(0, 250) + "[...]";
                }
                notifyIcon.ShowBalloonTip(title, message, balloonIcon);
            }
        }

        public void ShowStatusBarText(string message)
        {
            if (statusBarTextBlock != null)
            {
                statusBarTextBlock.Text = message;
            }
            else
            {
                Console.WriteLine("UserInformationHelper not correctly initialized: statusBarTextBlock is null.");
            }
        }
    }
}
