using System;
using System.Threading;

namespace Peldevio.ApplicationFramework.Transfer.Interfaces
{
    /// <summary>
    /// Sends requests to terminals over UDP and reports their replies. A request is ASCII text
    /// "command=NAME;key=value;..."; a reply is "reply=NAME;key=value;...", raised as ConnectedTerminalReply
    /// with the reply text in an ObjectEventArgs.
    /// </summary>
    public interface IUdpClientService
    {
        event EventHandler ConnectedTerminalReply;
        event EventHandler<ThreadExceptionEventArgs> Failed;

        void Open();
        void Close();
        void Send(string address, string request);
        void SendStartCommunicationServer(string address);
        void SendStopCommunicationServer(string address);
    }
}
