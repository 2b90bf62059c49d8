/*
 * Base view that adds project verification. It fetches "Project.xml" from the terminal, stores it
 * in an UploadedFiles folder and asks IProjectCompareService to compare it with the project. The
 * constructor hooks terminal selection, the verify button and address edits, and Dispose unhooks
 * the same three. A verify click follows the same sequence as the other views: subscribe to
 * TransferFinished, replace the window's file-receive handler, set the address and start the
 * request. On arrival the file is written, compared and reported as identical, different or not
 * found, and the handler is detached. Button states combine the connection state with the selected
 * terminal's IsVerifySupported.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces.Events;
using System.Windows.Forms;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
	public abstract class VerifyEnabledViewBase : TransferViewBase
    { 
		protected VerifyEnabledViewBase(ProjectTransferWindow projectTransferWindow)
			: base(projectTransferWindow)
		{
			HookUpEvents();
		}

		/// <summary>
		/// Empty defaults, which the concrete views replace.
		/// </summary>
		protected override string Title { get { return ""; } }
		protected override string Description { get { return ""; } }

		protected virtual void ShowOperationNotSupportedMessage(string title)
		{
			IMessageBoxService messageBoxService = ServiceContainer.GetService<IMessageBoxService>();
            // Shows the not-supported text under the caller's title with a single OK button.
            messageBoxService.Show(TextsIde.OperationNotSupported, title,
				                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		protected override void SetUpControls()
		{
			m_ProjectTransferWindow.m_VerifyButton.Visibility = Visibility.Visible;
			// The verify button is shown only when IsiXRunning reports true.
			if (!ProjectTransferWindow.IsiXRunning())
			{
				m_ProjectTransferWindow.m_VerifyButton.Visibility = Visibility.Collapsed;
			}
		}

		protected override void Dispose()
		{
			UnHookEvents();
		}

		protected override void UpdateButtonEnabledStateOverride()
		{
			base.UpdateButtonEnabledStateOverride();

			TerminalAppearanceInfo currentTerminal = m_ProjectTransferWindow.GetCurrentTerminal();
			if (currentTerminal != null)
			{
				// With a terminal selected, the button needs both verify support and an idle
				// connection, and the tooltip says which case applies. With no terminal selected,
				// only the connection state counts and the tooltip is left as it was.
				m_ProjectTransferWindow.m_VerifyButton.IsEnabled = currentTerminal.IsVerifySupported
					&& m_ProjectTransferWindow.TransferIsInDisconnectedState;
				m_ProjectTransferWindow.m_VerifyButton.ToolTip = currentTerminal.IsVerifySupported ?
					 TextsIde.ProjectTransfer_VerifyButtonToolTipOnEnabledButton :
					 TextsIde.ProjectTransfer_VerifyButtonToolTipOnDisabledButton;
			}
			else
			{
				m_ProjectTransferWindow.m_VerifyButton.IsEnabled = m_ProjectTransferWindow.TransferIsInDisconnectedState;
			}
		}

		private void HookUpEvents()
		{
			m_ProjectTransferWindow.TerminalSelected += OnTerminalSelected;
			m_ProjectTransferWindow.m_VerifyButton.Click += OnVerifyButtonClick;
			m_ProjectTransferWindow.m_TextBoxAddress.TextChanged += OnTextBoxAddressTextChanged;
		}

		private void UnHookEvents()
		{
			m_ProjectTransferWindow.TerminalSelected -= OnTerminalSelected;
			m_ProjectTransferWindow.m_VerifyButton.Click -= OnVerifyButtonClick;
			m_ProjectTransferWindow.m_TextBoxAddress.TextChanged -= OnTextBoxAddressTextChanged;
		}

		private void ShowVerifyResults(bool? result)
		{
		    string message;
			// Off the UI thread, the method re-runs itself synchronously on the dispatcher with
			// the same result. The progress reset at the end then runs in both the nested call and
			// the calling one.
			if (InvokeRequired)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(new System.Action<bool?>(ShowVerifyResults), result);
			}
			else
			{
                m_ProjectTransferWindow.ProgressPercentChanged(100);
			    // The nullable result maps three ways: false means different, true means
			    // identical, and null means the file was not found.
			    if (result == false)
			        message = TextsIde.ProjectTransfer_VerifyDifferentResult;
                else if (result == true)
                    message = TextsIde.ProjectTransfer_VerifyIdenticalResult;
                else
                    message = TextsIde.ProjectTransfer_VerifyFileNotFoundResult;

                m_ProjectTransferWindow.ShowInformationMessage(message, TextsIde.Result); 
			}
			m_ProjectTransferWindow.ResetProgressBar();
		}

		private static void WriteFile(ITransferMemoryStreamFile transferMemoryStreamFile, string outputPath)
		{
			// FileMode.Create overwrites any earlier copy, so each verify replaces the previous
			// file of the same name.
			using (FileStream fileStream = File.Open(outputPath, FileMode.Create))
			{
				// The buffer can be longer than the content, so only Length bytes are written.
				byte[] uploadedServerFileBytes = transferMemoryStreamFile.FileInMemory.GetBuffer();
				fileStream.Write(uploadedServerFileBytes, 0, (int)transferMemoryStreamFile.FileInMemory.Length);
			}
		}

		private string GetBaseFolder()
		{
			// With iX running, uploads go under the open project's folder; otherwise they go next
			// to the entry executable.
			if (ProjectTransferWindow.IsiXRunning())
			{
				return ProjectManager.Project.FolderPath;
			}
			return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
		}

		private string CreateOutputFolder()
		{
			string baseFolder = GetBaseFolder();
			string uploadedFilesFolderPath = Path.Combine(baseFolder, "UploadedFiles");
			if (!Directory.Exists(uploadedFilesFolderPath))
			{
				// The folder is created on the first verify and reused after that.
				Directory.CreateDirectory(uploadedFilesFolderPath);
			}
			return uploadedFilesFolderPath;
		} 

		protected virtual void OnTerminalSelected(object sender, TerminalSelectedEventArgs e)
		{
		    // A deselection or a run without iX leaves the buttons unchanged.
		    if (e.TerminalInfo == null)
				return;

			if (!ProjectTransferWindow.IsiXRunning())
				return;

			UpdateButtonEnabledState();
		}

		protected virtual void OnTextBoxAddressTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			UpdateButtonEnabledState();
		}

		private void OnVerifyButtonClick(object sender, RoutedEventArgs e)
		{
			TerminalAppearanceInfo terminalInfo = m_ProjectTransferWindow.GetCurrentTerminal();
			// Only a selected terminal that lacks verify support is blocked. With no selection,
			// the request goes ahead against the typed address.
			if (terminalInfo != null && (!terminalInfo.IsVerifySupported))
			{
				ShowOperationNotSupportedMessage(TextsIde.VerifyTitle);
				return;
			}

            // Detached before the state check, so even a click that cancels a running transfer
            // clears any pending receive handler.
            m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();

			if (m_ProjectTransferWindow.TransferIsInDisconnectedState)
			{
				m_ProjectTransferWindow.Transfer.TransferFinished += OnTransferFinished;
                m_ProjectTransferWindow.ProgressPercentChanged(50);
                m_ProjectTransferWindow.ConnectFileToDiskFileReceiveEventHandler(OnVerifyStreamReceived);
				m_ProjectTransferWindow.Transfer.Address = m_ProjectTransferWindow.m_TextBoxAddress.Text;
                m_ProjectTransferWindow.Transfer.BeginTransferFileFromPanel("Project.xml", false); 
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
            // Pairs with the subscription made in the verify click.
            m_ProjectTransferWindow.Transfer.TransferFinished -= OnTransferFinished;
            m_ProjectTransferWindow.ResetProgressBar();
        }

		private void OnVerifyStreamReceived(object sender, MessageEventArgs e)
		{
			if (null != e)
			{
				var uploadedServerFile = e.transferObject as ITransferObject as ITransferMemoryStreamFile;
				string baseFolder = CreateOutputFolder();
				// GetFileName drops any folder part of the name sent by the terminal, so
				// "dir\Project.xml" is saved as "Project.xml" inside UploadedFiles.
				string outputPath = Path.Combine(baseFolder, Path.GetFileName(uploadedServerFile.Name));
				WriteFile(uploadedServerFile, outputPath);
				var compareService = ServiceContainer.GetService<IProjectCompareService>();
				bool compareResult = compareService.CompareProjectVersionFile(outputPath);
				// A plain bool result is passed here, so this path reports only identical or
				// different.
				ShowVerifyResults(compareResult);
			}
			else
			{
				// Null event data is reported as the file not being found on the terminal.
				ShowVerifyResults(null);
			}
			// Runs on both paths, so later transfers do not reach this handler.
			m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();
		}
	}
}
