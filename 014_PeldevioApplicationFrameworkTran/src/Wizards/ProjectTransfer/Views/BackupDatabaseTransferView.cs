/*
 * A wizard view that fetches the file "Database.sdf" from a terminal and saves it to a path the
 * user picks. A click on the backup button while idle subscribes to TransferFinished and swaps the
 * window's file-receive handler for this view's own. It then copies the typed address and starts
 * the file request; a click while a transfer is running cancels that transfer instead. When the
 * file arrives, the save dialog runs on the window's dispatcher and the stream is written to disk.
 * The receive handler is then detached, and TransferFinished restores the buttons and the progress
 * bar.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using log4net;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using Microsoft.Win32;
using Peldevio.ApplicationFramework.Interfaces.Events;
using Peldevio.ApplicationFramework.Transfer.Transfer.ExtensionMethods;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
	public class BackupDatabaseTransferView : TransferViewBase
	{
		private static readonly ILog m_Log = LogManager.GetLogger(typeof(BackupDatabaseTransferView));

		public BackupDatabaseTransferView(ProjectTransferWindow projectTransferWindow)
			: base(projectTransferWindow)
		{
			// The click handler stays attached to the window's button until Dispose runs, so each
			// view instance needs disposing before another view takes over.
			HookUpEvents();
		}

		protected override string Title { get { return TextsIde.TransferClientTool_DatabaseBackup; } }
		protected override string Description { get { return TextsIde.ChooseATargetFromWhichYouWantToBackupTheDatabase; } }

        protected override void SetUpControls()
		{
			m_ProjectTransferWindow.m_BackupButton.Visibility = Visibility.Visible;
		}

		protected override void Dispose()
		{
			base.Dispose();
			UnHookEvents();
		}

		protected override void UpdateButtonEnabledStateOverride()
		{
			base.UpdateButtonEnabledStateOverride();
			// The backup button is usable only while no transfer is active. The base call has
			// already set the shared controls.
			m_ProjectTransferWindow.m_BackupButton.IsEnabled = m_ProjectTransferWindow.TransferIsInDisconnectedState;
		}

		private void HookUpEvents()
		{
			m_ProjectTransferWindow.m_BackupButton.Click += OnBackupDatabaseButtonClick;
		}

		private void UnHookEvents()
		{
			m_ProjectTransferWindow.m_BackupButton.Click -= OnBackupDatabaseButtonClick;
		}

		private void OnBackupDatabaseButtonClick(object sender, RoutedEventArgs e)
		{
			m_ProjectTransferWindow.ResetProgressBar();
            m_ProjectTransferWindow.ClearLog();

			if (m_ProjectTransferWindow.TransferIsInDisconnectedState)
			{
				// Subscribed once per started transfer and removed again in OnTransferFinished, so
				// handlers do not pile up across clicks.
				m_ProjectTransferWindow.Transfer.TransferFinished += OnTransferFinished;
				m_ProjectTransferWindow.ProgressPercentChanged(20);
                // The previous receive handler is detached first so that only this view's handler
                // gets the incoming file.
                m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();
                m_ProjectTransferWindow.ConnectFileToDiskFileReceiveEventHandler(OnBackupDatabaseFileFromTerminalRecived);

				m_ProjectTransferWindow.Transfer.Address = m_ProjectTransferWindow.m_TextBoxAddress.Text;
				m_ProjectTransferWindow.Transfer.BeginTransferFileFromPanel("Database.sdf", true); 
				// Refreshes the controls into their busy state now that the transfer has begun.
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
            // Pairs with the subscription made in the click handler.
            m_ProjectTransferWindow.Transfer.TransferFinished -= OnTransferFinished;
            m_ProjectTransferWindow.ResetProgressBar();
        }

		/// <summary>
		/// Backup database event handler .
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnBackupDatabaseFileFromTerminalRecived(object sender, MessageEventArgs e)
		{
			// Null event data is taken to mean the terminal has no database to send.
			if (null == e)
			{
				m_ProjectTransferWindow.ShowInformationMessage(TextsIde.NoDatabaseOnTerminal, TextsIde.Result);
			}
			else
			{
				// A received object that is not an in-memory stream file is ignored, though the
				// handler is still detached below.
				var serverFile = e.transferObject as ITransferObject as ITransferMemoryStreamFile;
				if (null != serverFile)
				{
					//Setup file path to save database . 
					string savedDatabaseFile = (string)m_ProjectTransferWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
						new GetFileNameFromUserDelegate(GetFileNameFromUser), serverFile.Name);

					//Save database file to disk. 
					try
					{
						// A cancelled dialog hands an empty path to the save call. Any exception
						// from saving is logged and shown as a failed backup, and progress still
						// moves on to 80.
						serverFile.SaveToDisk(savedDatabaseFile);
					}
					catch (Exception exception)
					{
						m_Log.Error("Failed to backup database!", exception);
						m_ProjectTransferWindow.ShowErrorMessage(TextsIde.FailedToBackupDatabase, TextsIde.TransferFailed);
					}

					m_ProjectTransferWindow.ProgressPercentChanged(80);
				}
			}
			// Runs on every path, including null event data, so a later transfer never reaches
			// this handler by mistake.
			m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();
		}

        /// <summary>
        /// The delegate lets Dispatcher.Invoke call GetFileNameFromUser synchronously on the
        /// window's thread and hand its string back to the receive handler.
        /// </summary>
        private delegate string GetFileNameFromUserDelegate(string databaseFileName);
		private string GetFileNameFromUser(string databaseFileName)
		{
			var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = TextsIde.SaveDatabase;
			saveFileDialog.FileName = databaseFileName;
            saveFileDialog.Filter = TextsIde.DatabaseFilesWithSdfExtension;

			bool? result = saveFileDialog.ShowDialog(m_ProjectTransferWindow);
			// ShowDialog returns a nullable bool, and only an explicit true counts. Cancel or
			// closing the dialog yields an empty string.
			if (result.HasValue && result.Value)
			{
				return saveFileDialog.FileName;
			}
			return string.Empty;
		}
	}
}
