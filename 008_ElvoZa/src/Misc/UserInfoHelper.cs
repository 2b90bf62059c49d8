using Hardcodet.Wpf.TaskbarNotification;
using ElvoZa.Resources;
using System;
using System.Windows.Controls;

namespace ElvoZa.Misc
{
    /// <summary>
    /// Single shared helper. Until Init runs, balloon calls do nothing and status text goes only to
    /// the console.
    /// </summary>
    class UserInfoHelper
    {
        #region Static Singleton Implementation

        private static UserInfoHelper instance;
        private UserInfoHelper()
        {

        }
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

        private TaskbarIcon notifyIcon;
        private TextBlock statusBarTextBlock;

        public void Init(TaskbarIcon notifyIcon, TextBlock statusBarTextBlock)
        {
            this.notifyIcon = notifyIcon;
            this.statusBarTextBlock = statusBarTextBlock;
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon balloonIcon = BalloonIcon.Info)
        {
            if (notifyIcon != null)
            {
                // A message of 250 or more characters is cut to 250 and gets "[...]" appended, so
                // 300 characters become 255. A null message throws here.
                if (message.Length >= 250)
                {
                    message = message.Substring(0, 250) + "[...]";
                }
                notifyIcon.ShowBalloonTip(title, message, balloonIcon);
            }
        }
        public void ShowBalloonTip(string message, BalloonIcon balloonIcon = BalloonIcon.Info)
        {
            // This overload always uses the application name as the title.
            string title = Strings.ApplicationName;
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
