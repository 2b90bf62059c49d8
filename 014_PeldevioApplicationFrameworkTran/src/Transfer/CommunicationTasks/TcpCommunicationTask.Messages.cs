using CommunicationServer.Interfaces.Events;
using CommunicationServer.Protocols;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    public abstract partial class TcpCommunicationTask
    {
        /// <summary>
        /// Hands what the terminal sends to the task: a reply to a backup request to HandleFileBackupResponse, any
        /// other command document to HandleResponse, and a file to HandleTransferMemoryStreamFile.
        /// </summary>
        private void OnTransferClientServiceMessageReceived(object sender, MessageEventArgs e)
        {
            Command command = e.transferObject as Command;
            if (command == null)
            {
                HandleTransferMemoryStreamFile(e, e.transferObject);
                return;
            }
            CommandParser commandParser = new CommandParser(command.Document);
            if (commandParser.ResponseType == CommandTypes.Backup)
            {
                HandleFileBackupResponse(command.Document, commandParser);
            }
            else
            {
                HandleResponse(command.Document, commandParser);
            }
        }
    }
}
