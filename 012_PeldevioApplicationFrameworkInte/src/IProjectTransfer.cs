using System;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Interfaces.Events;
using System.ComponentModel;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Interface for the ProjectTransfer.
    /// </summary>
    public interface IProjectTransfer : INotifyPropertyChanged
    {
        /// <summary>
        /// Begins the transfer.
        /// </summary>
        void BeginSendProject();

        /// <summary>
        /// Begins the transfer of a file.
        /// </summary>
        /// <param name="fileName">Name and Path to the file which shall be transfered to the panel.</param>
        /// <param name="restartProgramOnTransfer">Specify if the panel should restart after transferring the file.</param>
        void BeginTransferFileFromPanel(string fileName, bool restartProgramOnTransfer);

        /// <summary>
        /// Cancels the transfer.
        /// </summary>
        /// <param name="reason">Reason for cancelling the transfer.</param>
        void Cancel(string reason);

        /// <summary>
        /// If the transfer is made via TCP: Address of the device.
        /// </summary>
        string Address { get; set; }
        /// <summary>
        /// Specifies, if the project shall be transfered in compressed form.
        /// Only valid for INF targets (CE, XP).
        /// </summary>
        bool IncludeCompressedProject { get; set; }
        /// <summary>
        /// Password for decompression at target device (only if project is transfered compressed)
        /// </summary>
        string CompressedProjectPassword { get; set; }
        /// <summary>
        /// The current status of the transfer.
        /// </summary>
        string Status { get; set; }
        /// <summary>
        /// The current percentage of transfers progress.
        /// </summary>
        int ProgressPercent { get; set; }
        /// <summary>
        /// The output path, where project will be saved or where the project to transfer is saved. If <see cref="TargetDevice"/>
        /// is ActiveDrive, the drive letter will also be contained in OutputPath.
        /// </summary>
        string OutputPath { get; set; }
        /// <summary>
        /// Gets the current state of the transfer.
        /// </summary>
        TransferState TransferState { get; }

        /// <summary>
        /// Setter for target ip settings.
        /// </summary>
        /// <param name="terminalInfo">Informations about the terminal (of type NetworkInfo).</param>
        void SetTargetIPSettings(object terminalInfo);

        /// <summary>
        /// Fired when a file is received.
        /// </summary>
        event EventHandler<MessageEventArgs> FileRecived;

        /// <summary>
        /// Fired when the transfer is finished (successful or not).
        /// </summary>
        event EventHandler<TransferFinishedEvent> TransferFinished;
        /// <summary>
        /// Closes the transfer.
        /// </summary>
        void Close();
    }
}
