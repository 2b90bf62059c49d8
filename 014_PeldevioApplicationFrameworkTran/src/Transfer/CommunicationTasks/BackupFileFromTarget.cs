/*
 * Asks a remote target over TCP to back up one file from a given folder, and ends the task when
 * the file arrives, an error reply comes back or the wait runs out. Start in the base class
 * connects. Once connected, the retry count is cleared and a Backup command is sent, which also
 * starts the timeout timer. The reply handlers, the file handler and the timer all go through
 * StopTimeOutTimer, and only the one that takes the timer raises CommunicationTaskFinnished, so
 * the task finishes once.
 */
using System;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;
using log4net;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// Backup a file from a specific Target and return it as a Memorystream
    /// </summary>
    public class BackupFileFromTarget : TcpCommunicationTask
    {
        private readonly string m_FileName;
        private readonly string m_FolderPath;
        private readonly int m_BackupFileTimeOut;

        /// <summary>
        /// Defaults are port 9994 and a timeout of 180000 ms, which is three minutes.
        /// </summary>
        public BackupFileFromTarget(string address, string fileName, string folderPath, int connectToPort = 9994, int backupFileTimeOut = 180000)
            : base(address, connectToPort)
        {
            m_FileName = fileName;
            m_FolderPath = folderPath;
            m_BackupFileTimeOut = backupFileTimeOut;
        }

        #region Overrides of TcpCommunicationTask

        protected override void OnTransferClientServiceConnected(object sender, EventArgs e)
        {
            // Clearing the retries here means an error after the connection is made goes straight
            // to the base handling rather than restarting.
            Retries = 0;
            base.OnTransferClientServiceConnected(sender, e);
            SendFileBackupCommand();
        }

        /// <summary>
        /// A response with no error text is ignored; only an error ends the task. A reply that
        /// comes after the timeout has ended the task is ignored too.
        /// </summary>
        protected override void HandleResponse(System.Xml.XmlDocument xmlDocument, CommandParser commandParser)
        {
            if (!String.IsNullOrEmpty(commandParser.Error))
            {
                if (StopTimeOutTimer())
                    RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, commandParser.Error);
            }
        }

        protected override void HandleFileBackupResponse(System.Xml.XmlDocument xmlDocument, CommandParser commandParser)
        {
            if (!String.IsNullOrEmpty(commandParser.Error))
            {
                if (StopTimeOutTimer())
                    RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, commandParser.Error);
            }
        }

        protected override void HandleTransferMemoryStreamFile(MessageEventArgs e,
            ITransferObject transferObject)
        {
            var transferMemoryStreamFile = transferObject as ITransferMemoryStreamFile;
            if (transferMemoryStreamFile != null && StopTimeOutTimer())
            {
                // Result is set to the whole MessageEventArgs, not to the transfer object cast
                // above.
                Result = e;
                RaiseCommunicationTaskFinnished(this);
            }
        }

        protected override void OnTimeOut(Object state)
        {
            // By now the timer callback has already taken the timer, so the base StopTimeOutTimer
            // finds nothing and only the failure below takes effect.
            base.OnTimeOut(state);
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, TextsIde.BackupFileTimedOut);
        }

        protected override void OnTransferClientServiceError(object sender, ErrorEventArgs e)
        {
            if (Retries > 0)
            {
                Retries -= 1;
                Start();
                return;
            }
            base.OnTransferClientServiceError(sender, e);
        }
        #endregion
        private void SendFileBackupCommand()
        {
            // The name is sent in lower case, so Data.XML goes out as data.xml; the folder path is
            // sent as given.
            string fileName = m_FileName.ToLower();
            var commandParser = new CommandParser { CommandType = CommandTypes.Backup };
            commandParser.AddCommand(CommandEnum.Name, CommandDataType.String, "Folder",
                                    m_FolderPath);
            commandParser.AddCommand(CommandEnum.Name, CommandDataType.String, "Name", fileName);

            var xmlDocument = commandParser.GetCommandDocument();
            ITransferObject command = new Command(xmlDocument);

            SendMessage(command, m_BackupFileTimeOut);
        }
    }
}
