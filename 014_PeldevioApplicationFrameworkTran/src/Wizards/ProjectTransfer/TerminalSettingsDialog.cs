/*
 * Builds, in code, a dialog titled with the terminal's MAC address that shows its DHCP flag and
 * five address fields. Edits stay in the controls until OK copies them, as typed, into the passed
 * TerminalInfo and sets DialogResult to true. Cancel closes the dialog and leaves the object as it
 * was.
 */
using System.Windows;
using System.Windows.Controls;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer
{
    /// <summary>Edits a terminal's network settings: DHCP, address, mask, gateway and name servers.</summary>
    public class TerminalSettingsDialog : Window
    {
        /// <summary>
        /// Owned by the caller, and changed only in OnOkClick.
        /// </summary>
        private readonly TerminalInfo m_Settings;
        private readonly CheckBox m_Dhcp = new CheckBox { Content = "DHCP", Margin = new Thickness(0, 4, 0, 4) };
        /// <summary>
        /// Filled from the settings in the constructor, and read back only when OK is clicked.
        /// </summary>
        private readonly TextBox m_Ip = new TextBox(), m_Mask = new TextBox(), m_Gateway = new TextBox(), m_Dns1 = new TextBox(), m_Dns2 = new TextBox();

        public TerminalSettingsDialog(TerminalInfo settings)
        {
            m_Settings = settings;
            Title = settings.MacAddress;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_Dhcp.IsChecked = settings.Dhcp;
            m_Ip.Text = settings.IpAddress;
            m_Mask.Text = settings.SubnetMask;
            m_Gateway.Text = settings.DefaultGateway;
            m_Dns1.Text = settings.Dns1;
            m_Dns2.Text = settings.Dns2;

            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(m_Dhcp);
            AddField(panel, "IP address", m_Ip);
            AddField(panel, "Subnet mask", m_Mask);
            AddField(panel, "Default gateway", m_Gateway);
            AddField(panel, "DNS 1", m_Dns1);
            AddField(panel, "DNS 2", m_Dns2);
            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 8, 4, 0) };
            // IsCancel closes the dialog with a false result and leaves m_Settings unchanged.
            Button cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += OnOkClick;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// Each label goes above its box in the vertical StackPanel.
        /// </summary>
        private static void AddField(Panel panel, string label, TextBox box)
        {
            panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 4, 0, 0) });
            panel.Children.Add(box);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // == true turns the nullable IsChecked into a bool, with null counting as unchecked.
            m_Settings.Dhcp = m_Dhcp.IsChecked == true;
            m_Settings.IpAddress = m_Ip.Text;
            m_Settings.SubnetMask = m_Mask.Text;
            m_Settings.DefaultGateway = m_Gateway.Text;
            m_Settings.Dns1 = m_Dns1.Text;
            m_Settings.Dns2 = m_Dns2.Text;
            // Setting DialogResult closes the dialog, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
