/*
 * A wizard view that sends the current project to a terminal and inherits the verify button and
 * its events from VerifyEnabledViewBase. A click on the download button while idle subscribes to
 * TransferFinished and copies the address, the compressed-project choice and the password into the
 * shared Transfer object. It then starts the send; a click during a transfer cancels it. Button
 * states and the compressed-project panel are recalculated from the connection state and the
 * selected terminal.
 */
using System.Windows;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Interfaces.Events;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
	public class DownloadToTargetTransferView : VerifyEnabledViewBase
	{
		public DownloadToTargetTransferView(ProjectTransferWindow projectTransferWindow)
			: base(projectTransferWindow)
		{
			// The base constructor has already hooked the verify events; this adds only the
			// download click.
			HookUpEvents();
		}

		protected override string Title { get { return TextsIde.ProjectTransfer_Download; } }
        protected override string Description { get { return TextsIde.ProjectTransfer_ChooseTarget; } }

		protected override void SetUpControls()
		{
			m_ProjectTransferWindow.m_DownloadButton.Visibility = Visibility.Visible;
			m_ProjectTransferWindow.m_CompressedProjectControlsGrid.Visibility = Visibility.Visible;
			// The compressed-project panel stays visible only when IsiXRunning reports true.
			if (!ProjectTransferWindow.IsiXRunning())
			{
				m_ProjectTransferWindow.m_CompressedProjectControlsGrid.Visibility = Visibility.Collapsed;
			}
			// The base call then shows the verify button under the same IsiXRunning check.
			base.SetUpControls();
		}

		protected override void Dispose()
		{
			// The base call unhooks the verify events, and this view's own download click is
			// removed afterwards.
			base.Dispose();
			UnHookEvents();
		}

		private void HookUpEvents()
		{
			m_ProjectTransferWindow.m_DownloadButton.Click += OnSendToTargetButtonClick;
		}

		private void UnHookEvents()
		{
			m_ProjectTransferWindow.m_DownloadButton.Click -= OnSendToTargetButtonClick;
		}

		private void OnSendToTargetButtonClick(object sender, RoutedEventArgs e)
		{
			m_ProjectTransferWindow.ResetProgressBar();
            m_ProjectTransferWindow.ClearLog();

			if (m_ProjectTransferWindow.TransferIsInDisconnectedState)
			{
				m_ProjectTransferWindow.Transfer.TransferFinished += OnTransferFinished;
				m_ProjectTransferWindow.Transfer.Address = m_ProjectTransferWindow.m_TextBoxAddress.Text;
				// The checkbox and password values are read at click time, before
				// BeginSendProject, so the send uses what is on screen at that moment.
				m_ProjectTransferWindow.Transfer.IncludeCompressedProject = m_ProjectTransferWindow.m_IncludeCompressedProjectCheckBox.IsChecked.Value;
				m_ProjectTransferWindow.Transfer.CompressedProjectPassword = m_ProjectTransferWindow.m_PasswordTextBox.Text;
				m_ProjectTransferWindow.Transfer.BeginSendProject();
				UpdateButtonEnabledState(); 
			}
			else
			{
				m_ProjectTransferWindow.CancelCurrentTransfer();
			}
		}

        void OnTransferFinished(object sender, TransferFinishedEvent e)
        {
            UpdateButtonEnabledState();
            m_ProjectTransferWindow.ResetProgressBar();
            // Pairs with the subscription made in the click handler.
            m_ProjectTransferWindow.Transfer.TransferFinished -= OnTransferFinished;
        }

		protected override void UpdateButtonEnabledStateOverride()
		{
			base.UpdateButtonEnabledStateOverride();

			m_ProjectTransferWindow.m_DownloadButton.IsEnabled = m_ProjectTransferWindow.TransferIsInDisconnectedState;
			TerminalAppearanceInfo currentTerminal = m_ProjectTransferWindow.GetCurrentTerminal();
			if (currentTerminal != null)
			{
				// The panel is enabled only for a selected terminal that reports verify support.
				// With no terminal selected, for example an address typed by hand, it stays
				// enabled.
				m_ProjectTransferWindow.m_CompressedProjectControlsGrid.IsEnabled = currentTerminal.IsVerifySupported;
			}
			else
			{
				m_ProjectTransferWindow.m_CompressedProjectControlsGrid.IsEnabled = true;
			}
		}
	}
}
