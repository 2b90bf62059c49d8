/*
 * Hosts a project transfer. On load it shows the transfer's address and sends a discovery request,
 * listing each answering terminal once by MAC address; selecting a terminal copies its IP address
 * into the address box and raises TerminalSelected. It mirrors the transfer's Status,
 * ProgressPercent and Address changes into the log, progress bar and address box, and sends UI
 * work through the dispatcher because UDP replies arrive on the receive thread. Only one view and
 * one file-receive handler are held at a time, and setting a new one detaches the old. Closing
 * detaches both handlers, closes the transfer and disposes the view.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;
using Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks;
using Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer
{
    /// <summary>
    /// The transfer window: finds terminals on the network, lets the user pick one or type its address, and hosts
    /// one transfer view (download, upload or backup) whose buttons drive the project transfer. Status changes go to
    /// the log, progress to the progress bar.
    /// </summary>
    public partial class ProjectTransferWindow : Window
    {
        /// <summary>
        /// Disposed when replaced by SetView or when the window closes, if it implements
        /// IDisposable.
        /// </summary>
        private ITransferView m_View;
        /// <summary>
        /// Kept so the handler can be removed from Transfer.FileRecived later.
        /// </summary>
        private EventHandler<MessageEventArgs> m_FileReceiveHandler;
        // Ends the listening of the last discovery; held here so the timer is not collected before it fires.
        private Timer m_DiscoveryEnd;

        public ProjectTransferWindow(IProjectTransfer transfer)
        {
            InitializeComponent();
            Transfer = transfer;
            // Defaults that callers may change before the window loads, because OnLoaded starts
            // the first discovery with them.
            DiscoveryAddress = "255.255.255.255";
            DiscoverySendPort = 9999;
            DiscoveryListenPort = 9996;
            // Removed again in OnClosing.
            Transfer.PropertyChanged += OnTransferPropertyChanged;
        }

        public event EventHandler<TerminalSelectedEventArgs> TerminalSelected;

        public IProjectTransfer Transfer { get; private set; }

        /// <summary>Where the request for terminal addresses goes: the broadcast address, or one terminal's.</summary>
        public string DiscoveryAddress { get; set; }
        public int DiscoverySendPort { get; set; }
        public int DiscoveryListenPort { get; set; }

        public string Description
        {
            get { return m_DescriptionText.Text; }
            set { m_DescriptionText.Text = value; }
        }

        public bool TransferIsInDisconnectedState
        {
            get { return Transfer.TransferState == TransferState.Idle; }
        }

        /// <summary>Whether the last upload reached its end: the project was opened.</summary>
        public bool OperationOutCome { get; set; }

        /// <summary>Whether the designer (with its project compare service) hosts the transfer.</summary>
        public static bool IsiXRunning()
        {
            return ServiceContainer.Instance.IsServicePresent<IProjectCompareService>();
        }

        /// <summary>Shows a view in the window; the previous one is disposed.</summary>
        public void SetView(ITransferView view)
        {
            // The previous view is disposed before the new one is initialized; a null view throws
            // at InitializeView, after m_View is already cleared.
            IDisposable previous = m_View as IDisposable;
            if (previous != null)
            {
                previous.Dispose();
            }
            m_View = view;
            view.InitializeView();
        }

        public TerminalAppearanceInfo GetCurrentTerminal()
        {
            // Null when nothing is selected.
            return m_Terminals.SelectedItem as TerminalAppearanceInfo;
        }

        public void ResetProgressBar()
        {
            ProgressPercentChanged(0);
        }

        public void ProgressPercentChanged(int percent)
        {
            // Dispatcher.Invoke blocks the calling thread until the bar is updated.
            OnUiThread(() => m_ProgressBar.Value = percent);
        }

        public void ClearLog()
        {
            OnUiThread(() => m_Log.Items.Clear());
        }

        public void CancelCurrentTransfer()
        {
            Transfer.Cancel(TextsIde.AbortingOnUserRequest);
        }

        public void ShowInformationMessage(string message, string caption)
        {
            OnUiThread(() => MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Information));
        }

        public void ShowErrorMessage(string message, string caption)
        {
            OnUiThread(() => MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        /// <summary>Sends the files received from the terminal to <paramref name="handler"/> until disconnected.</summary>
        public void ConnectFileToDiskFileReceiveEventHandler(EventHandler<MessageEventArgs> handler)
        {
            // Detaching first keeps at most one handler that was attached through this method.
            DisconnectCurrentFileReceiveHandler();
            m_FileReceiveHandler = handler;
            Transfer.FileRecived += handler;
        }

        public void DisconnectCurrentFileReceiveHandler()
        {
            if (m_FileReceiveHandler != null)
            {
                Transfer.FileRecived -= m_FileReceiveHandler;
                m_FileReceiveHandler = null;
            }
        }

        /// <summary>Asks the terminals for their addresses and lists those that answer within two seconds.</summary>
        public void DiscoverTerminals()
        {
            if (m_DiscoveryEnd != null)
            {
                // A discovery still listening ends now, so the two do not share the reply port.
                m_DiscoveryEnd.Change(0, Timeout.Infinite);
            }
            // Terminals from an earlier discovery that no longer answer disappear. Clearing also
            // clears the selection, which raises TerminalSelected with null.
            m_Terminals.Items.Clear();
            UdpSocketClient client = new UdpSocketClient(true) { ListenerPort = DiscoveryListenPort, SendPort = DiscoverySendPort };
            client.ConnectedTerminalReply += (sender, e) =>
            {
                // Runs on the receive thread; a null parse result drops the reply.
                TerminalAppearanceInfo terminal = UdpReplyParser.Parse((ObjectEventArgs)e);
                if (terminal != null)
                {
                    OnUiThread(() => AddTerminal(terminal));
                }
            };
            client.Open();
            // Sent from the same socket that listens, after Open has bound it.
            client.Send(DiscoveryAddress, UdpRequestTask.BuildRequest("getip"));
            // After 2000 ms the client is closed, which ends its receive loop without a Failed
            // report; replies arriving later are not listed.
            m_DiscoveryEnd = new Timer(state => client.Close(), null, 2000, Timeout.Infinite);
        }

        private void AddTerminal(TerminalAppearanceInfo terminal)
        {
            // A terminal that answers again replaces its earlier entry and moves to the end.
            // Entries whose MacAddress is null all count as the same terminal.
            TerminalAppearanceInfo known = m_Terminals.Items.OfType<TerminalAppearanceInfo>().FirstOrDefault(t => t.MacAddress == terminal.MacAddress);
            if (known != null)
            {
                m_Terminals.Items.Remove(known);
            }
            terminal.ResetForground();
            m_Terminals.Items.Add(terminal);
        }

        private void OnUiThread(Action action)
        {
            // On the UI thread the action runs directly; from other threads Invoke runs it there
            // and waits.
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        private void OnTransferPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Empty statuses are not logged, and each non-empty change adds a line, even when the
            // text repeats.
            if (e.PropertyName == "Status" && !string.IsNullOrEmpty(Transfer.Status))
            {
                OnUiThread(() => m_Log.Items.Add(Transfer.Status));
            }
            else if (e.PropertyName == "ProgressPercent")
            {
                ProgressPercentChanged(Transfer.ProgressPercent);
            }
            else if (e.PropertyName == "Address")
            {
                OnUiThread(() => m_TextBoxAddress.Text = Transfer.Address);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Shows the address before discovery; selecting a terminal later overwrites it.
            m_TextBoxAddress.Text = Transfer.Address;
            DiscoverTerminals();
        }

        private void OnRefreshButtonClick(object sender, RoutedEventArgs e)
        {
            DiscoverTerminals();
        }

        private void OnTerminalsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TerminalAppearanceInfo terminal = GetCurrentTerminal();
            if (terminal != null)
            {
                // With no selection the box keeps its text, but TerminalSelected is still raised
                // with null.
                m_TextBoxAddress.Text = terminal.IpAddress;
            }
            EventHandler<TerminalSelectedEventArgs> handler = TerminalSelected;
            if (handler != null)
            {
                handler(this, new TerminalSelectedEventArgs(terminal));
            }
        }

        /// <summary>Edits the network settings of the selected terminal and sends them to it.</summary>
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            TerminalAppearanceInfo terminal = GetCurrentTerminal();
            if (terminal == null)
            {
                return;
            }
            // The dialog edits a copy, so Cancel leaves the list entry unchanged; after OK the
            // entry still shows the old values until the next discovery.
            TerminalInfo settings = new TerminalInfo();
            settings.AssignValues(terminal);
            if (new TerminalSettingsDialog(settings) { Owner = this }.ShowDialog() == true)
            {
                // The address comes from the text box, so text typed there after the selection
                // decides where the settings go.
                Transfer.Address = m_TextBoxAddress.Text;
                Transfer.SetTargetIPSettings(settings);
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Handlers are detached before Transfer.Close, so changes raised while the transfer
            // closes no longer reach this window.
            DisconnectCurrentFileReceiveHandler();
            Transfer.PropertyChanged -= OnTransferPropertyChanged;
            Transfer.Close();
            IDisposable view = m_View as IDisposable;
            if (view != null)
            {
                view.Dispose();
            }
        }
    }
}
