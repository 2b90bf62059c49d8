/*
 * A project transfer wizard page that uploads the project archive from the selected target and
 * opens it. A button click fetches "project.zip" and registers OnUploadFromTerminalFileRecived for
 * the received file. That handler saves the file into the temp directory, renames it after the
 * project inside it, opens it on the UI thread and then deletes it. The click handler is hooked in
 * the constructor and removed in Dispose. OnTransferFinished is attached for each transfer and
 * detaches itself when it runs. The upload button is enabled only while no transfer is running and
 * the selected terminal, if any, supports verify.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Common.Utilities;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Transfer.Transfer.ExtensionMethods;
using Peldevio.ApplicationFramework.Transfer.Wizards;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
    public class UploadFromTargetTransferView : VerifyEnabledViewBase
    {
        public UploadFromTargetTransferView(ProjectTransferWindow projectTransferWindow)
            : base(projectTransferWindow)
        {
            HookUpEvents();
        }
        protected override string Title
        {
            get
            {
                return TextsIde.TransferClientTool_UploadFromTarget;
            }
        }

        protected override string Description
        {
            get
            {
                return TextsIde.ChooseATargetFromWhichYouWantUploadTheProjectFrom;
            }
        }

        protected override void SetUpControls()
        {
            base.SetUpControls();

            m_ProjectTransferWindow.m_UploadFromTargetButton.Visibility = Visibility.Visible;

            // With no open project the verify button is collapsed; otherwise it keeps the
            // visibility that base.SetUpControls gave it.
            if (!ProjectManager.IsProjectOpen)
            {
                m_ProjectTransferWindow.m_VerifyButton.Visibility = Visibility.Collapsed;
            }
        }

        protected override void Dispose()
        {
            base.Dispose();
            // Removes the click handler added by the constructor, so a disposed page no longer
            // reacts to the shared window's button.
            UnHookEvents();
        }

        private void HookUpEvents()
        {
            m_ProjectTransferWindow.m_UploadFromTargetButton.Click += OnUploadFromTerminalButtonClick;
        }

        private void UnHookEvents()
        {
            m_ProjectTransferWindow.m_UploadFromTargetButton.Click -= OnUploadFromTerminalButtonClick;
        }

        /// <summary>
        /// Builds the file path from only the last segment of the received name, placed in the temp
        /// directory. A name like "sub\a.zip" becomes "&lt;temp&gt;\a.zip". A name of ".." resolves
        /// to the temp directory's parent, which fails the directory check, so the method throws. A
        /// null stream gives an empty string.
        /// </summary>
        private string GetTemporaryFilePath(CommunicationServer.Interfaces.ITransferMemoryStreamFile transferedStream)
        {
            if (transferedStream == null)
            {
                return string.Empty;
            }
            // The temp path is normalized with GetFullPath so that it is compared in the same form
            // as the combined file path.
            string tempDirectory = Path.GetFullPath(Path.GetTempPath());
            string filePath = Path.GetFullPath(Path.Combine(tempDirectory, Path.GetFileName(transferedStream.Name)));
            string fileDirectory = Path.GetDirectoryName(filePath);
            // GetTempPath ends with a separator but GetDirectoryName does not, so trailing
            // separators are trimmed before the case-insensitive comparison.
            if (fileDirectory == null ||
                !string.Equals(fileDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                    tempDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The received file name is not valid.");
            }
            return filePath;
        }

        /// <summary>
        /// Returns the final, possibly renamed, path. The caller opens the project from it and
        /// deletes it. A null stream returns an empty string without writing anything.
        /// </summary>
        private string SaveCompressedFileToTemporaryDirectory(CommunicationServer.Interfaces.ITransferMemoryStreamFile transferedStream)
        {
            if (transferedStream != null)
            {
                string filePath = GetTemporaryFilePath(transferedStream);
                transferedStream.SaveToDisk(filePath);

                filePath = RenameCompressedFileAccordingToContainedProject(filePath);
                return filePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Accepts an empty path so the finally block in the receive handler can call it even when
        /// saving failed or never ran.
        /// </summary>
        private void DeleteCompressedFileFromTemporaryDirectory(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }
            if (!File.Exists(filePath))
            {
                return;
            }
            File.Delete(filePath);
        }

        /// <summary>
        /// Renames the archive after the first entry with the brand's project extension and keeps
        /// the archive's own extension. For example, "project.zip" holding "Line1.peldevio" becomes
        /// "Line1.zip" when the extension is ".peldevio". With no such entry the path is returned
        /// unchanged.
        /// </summary>
        private string RenameCompressedFileAccordingToContainedProject(string filePath)
        {
            var zipFileFactory = new PeldevioZipFileFactory();
            string newFilePath;
            using (var zipFile = zipFileFactory.GetZipFile(filePath))
            {
                var brandService = ServiceContainer.GetService<IBrandServiceIde>();
                var projectFileExtension = brandService.ProjectFileExtension;

                // Takes the first entry whose extension matches the brand's project extension,
                // ignoring case in the current culture.
                var containedProjectFile = zipFile.GetFilePaths().FirstOrDefault(x => Path.GetExtension(x).Equals(projectFileExtension, StringComparison.CurrentCultureIgnoreCase));
                if (string.IsNullOrEmpty(containedProjectFile))
                {
                    // Returning inside the using block still disposes the archive, and the
                    // original file keeps its name.
                    return filePath;
                }

                newFilePath = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(containedProjectFile)), Path.GetExtension(filePath));
            }

            // File.Move throws when the destination exists, so a leftover file with the target
            // name is deleted first.
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }

            // The move runs once the archive is closed, so the file is no longer held.
            File.Move(filePath, newFilePath);

            return newFilePath;
        }

        /// <summary>
        /// With a terminal selected, the button needs verify support as well as the disconnected
        /// state, and the tooltip explains why it is disabled. Setting
        /// DependencyProperty.UnsetValue clears the tooltip. With no terminal selected, only the
        /// connection state decides.
        /// </summary>
        protected override void UpdateButtonEnabledStateOverride()
        {
            base.UpdateButtonEnabledStateOverride();
            var terminalAppearanceInfo = m_ProjectTransferWindow.GetCurrentTerminal();
            if (terminalAppearanceInfo != null)
            {
                m_ProjectTransferWindow.m_UploadFromTargetButton.IsEnabled = terminalAppearanceInfo.IsVerifySupported && m_ProjectTransferWindow.TransferIsInDisconnectedState;
                m_ProjectTransferWindow.m_UploadFromTargetButton.ToolTip = terminalAppearanceInfo.IsVerifySupported ? DependencyProperty.UnsetValue : TextsIde.OperationNotSupported;
            }
            else
            {
                m_ProjectTransferWindow.m_UploadFromTargetButton.IsEnabled = m_ProjectTransferWindow.TransferIsInDisconnectedState;
                m_ProjectTransferWindow.m_UploadFromTargetButton.ToolTip = DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// This is the receive handler connected at the click. Null event args mean no file
        /// arrived, so an information message is shown and the outcome is marked failed. Otherwise
        /// the progress bar moves to 90 before the file is saved and opened.
        /// </summary>
        public void OnUploadFromTerminalFileRecived(object sender, MessageEventArgs e)
        {
                if (e == null)
                {
                    m_ProjectTransferWindow.ShowInformationMessage(TextsIde.NoCompressedFileFoundInPanel,TextsIde.NotFound);
                    m_ProjectTransferWindow.OperationOutCome = false;
                    return;
                }

                m_ProjectTransferWindow.ProgressPercentChanged(90);

                // The path starts empty before the try block, so the finally cleanup is a no-op if
                // saving throws before a path exists.
                var filePath = string.Empty;
                try
                {
                    var transferedStream = e.transferObject as CommunicationServer.Interfaces.ITransferMemoryStreamFile;
                    filePath = SaveCompressedFileToTemporaryDirectory(transferedStream);
                    // Dispatcher.Invoke blocks until OpenProject returns on the UI thread, so the
                    // finally block deletes the file only after opening has finished.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        var projectManager = ServiceContainerCF.GetService<IProjectManager>();
                        var result = projectManager.OpenProject(filePath);
                        if (!result)
                        {
                            // A failed open keeps the window open and records a failed outcome. A
                            // successful open records success and closes the window.
                            m_ProjectTransferWindow.OperationOutCome = false;
                            return;
                        }
                        m_ProjectTransferWindow.OperationOutCome = true;
                        m_ProjectTransferWindow.Close();
                    }));
                }
                catch (Exception ex)
                {
                    // Any exception from saving, renaming or opening is shown with its message,
                    // and the outcome is set to failed.
                    m_ProjectTransferWindow.ShowErrorMessage(ex.Message, TextsIde.TransferFailed);
                    m_ProjectTransferWindow.OperationOutCome = false;
                    return;
                }
                finally
                {
                    DeleteCompressedFileFromTemporaryDirectory(filePath);
                }
            
        }

        protected override void OnTerminalSelected(object sender, TerminalSelectedEventArgs e)
        {
            base.OnTerminalSelected(sender, e);
            // When the selection is cleared, the button state is left as it was.
            if (e.TerminalInfo == null)
                return;
           

            UpdateButtonEnabledState();
        }

        protected override void OnTextBoxAddressTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextBoxAddressTextChanged(sender, e);
            UpdateButtonEnabledState();
        }

        /// <summary>
        /// Runs when the transfer ends. It refreshes the buttons, drops the file receive handler,
        /// resets the progress bar and unsubscribes itself. Since the click subscribes again for
        /// each transfer, this keeps the handler from piling up.
        /// </summary>
        void OnTransferFinished(object sender, Peldevio.ApplicationFramework.Interfaces.Events.TransferFinishedEvent e)
        {
            UpdateButtonEnabledState();
            m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();
            m_ProjectTransferWindow.ResetProgressBar();

            m_ProjectTransferWindow.Transfer.TransferFinished -= OnTransferFinished;
        }
        /// <summary>
        /// If the selected terminal lacks verify support, a message is shown and nothing starts.
        /// With no terminal selected, the upload proceeds.
        /// </summary>
        void OnUploadFromTerminalButtonClick(object sender, RoutedEventArgs e)
        {
            TerminalAppearanceInfo terminalAppearanceInfo = m_ProjectTransferWindow.GetCurrentTerminal();
            if (terminalAppearanceInfo != null)
            {
                if (!terminalAppearanceInfo.IsVerifySupported)
                {
                    ShowOperationNotSupportedMessage(TextsIde.UploadTitle);
                    return;
                }
            }
            // Any receive handler still connected is removed before a new one is attached, so only
            // one handler receives the file.
            m_ProjectTransferWindow.DisconnectCurrentFileReceiveHandler();
            if (m_ProjectTransferWindow.TransferIsInDisconnectedState)
            {
                m_ProjectTransferWindow.Transfer.TransferFinished += OnTransferFinished;

                // The progress bar goes to 10 here, to 90 when the file arrives, and is reset in
                // OnTransferFinished.
                m_ProjectTransferWindow.ProgressPercentChanged(10);
                m_ProjectTransferWindow.Transfer.Address = m_ProjectTransferWindow.m_TextBoxAddress.Text;
                m_ProjectTransferWindow.ClearLog();
                m_ProjectTransferWindow.ConnectFileToDiskFileReceiveEventHandler(OnUploadFromTerminalFileRecived);
                m_ProjectTransferWindow.Transfer.BeginTransferFileFromPanel("project.zip", false);
                UpdateButtonEnabledState();
            }
            else
            {
                // When a transfer is already running, the click cancels it instead of starting a
                // new one.
                m_ProjectTransferWindow.CancelCurrentTransfer();
            }
        }
    }
}
