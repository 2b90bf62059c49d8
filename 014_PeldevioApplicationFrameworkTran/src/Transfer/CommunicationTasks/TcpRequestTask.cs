/*
 * Request/reply tasks over the TCP transfer connection. On every connect, the document from the
 * subclass's CreateRequest is sent with the task's timeout. The reply routed to HandleResponse
 * stops the time-out timer and ends the task: as failed with the reply's Error, or through
 * OnSucceeded. A timeout ends it as failed with the generic transfer-failed text. GetTargetInfo
 * builds a one-command request and keeps the parsed reply, while PrepareTargetForProject sends a
 * caller-supplied document unchanged.
 */
using System;
using System.Xml;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// A task that sends one command document when connected and ends with the terminal's reply: failed with
    /// its Error, or successful when it reports Success.
    /// </summary>
    public abstract class TcpRequestTask : TcpCommunicationTask
    {
        /// <summary>
        /// Handed to SendMessage with the request.
        /// </summary>
        private readonly int m_Timeout;

        protected TcpRequestTask(string address, int connectToPort, int timeout)
            : base(address, connectToPort)
        {
            m_Timeout = timeout;
        }

        protected abstract XmlDocument CreateRequest();

        protected virtual void OnSucceeded(CommandParser commandParser)
        {
            RaiseCommunicationTaskFinnished(this);
        }

        protected override void OnTransferClientServiceConnected(object sender, EventArgs e)
        {
            base.OnTransferClientServiceConnected(sender, e);
            // The request is built only after the base handler has run, and again on each connect.
            SendMessage(new Command(CreateRequest()), m_Timeout);
        }

        protected override void HandleResponse(XmlDocument xmlDocument, CommandParser commandParser)
        {
            StopTimeOutTimer();
            // Any non-empty Error counts as failure, whatever else the reply carries, and Status
            // then shows that error text.
            if (!string.IsNullOrEmpty(commandParser.Error))
            {
                Status = commandParser.Error;
                RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, commandParser.Error);
                return;
            }
            OnSucceeded(commandParser);
        }

        protected override void OnTimeOut(object state)
        {
            base.OnTimeOut(state);
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, TextsIde.TransferFailed);
        }
    }

    /// <summary>Asks the terminal for its description and file list; Result is the reply's CommandParser.</summary>
    public class GetTargetInfo : TcpRequestTask
    {
        /// <summary>
        /// The port defaults to 9994 and the timeout to 180000.
        /// </summary>
        public GetTargetInfo(string address, int connectToPort = 9994, int timeout = 180000)
            : base(address, connectToPort, timeout)
        {
        }

        protected override XmlDocument CreateRequest()
        {
            CommandParser commandParser = new CommandParser { CommandType = CommandTypes.Request };
            commandParser.AddCommand(CommandEnum.GetTargetInfo, CommandDataType.Unknown, "Name", CommandEnum.GetTargetInfo.ToString());
            return commandParser.GetCommandDocument();
        }

        protected override void OnSucceeded(CommandParser commandParser)
        {
            // Result is set before base.OnSucceeded raises the finish, so listeners of that event
            // already see it.
            Result = commandParser;
            base.OnSucceeded(commandParser);
        }
    }

    /// <summary>Sends the file list of a project download, so the terminal can clear the files not kept.</summary>
    public class PrepareTargetForProject : TcpRequestTask
    {
        private readonly XmlDocument m_FileList;

        public PrepareTargetForProject(string address, XmlDocument fileList, int connectToPort = 9994, int timeout = 180000)
            : base(address, connectToPort, timeout)
        {
            m_FileList = fileList;
        }

        protected override XmlDocument CreateRequest()
        {
            // The same document instance is sent each time, so it must already hold the whole file
            // list.
            return m_FileList;
        }
    }
}
