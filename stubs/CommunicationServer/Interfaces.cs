// Replacement for the maker's communication library (CommunicationServer.Interfaces), which cannot be had:
// the transfer service contract and the objects and event arguments it carries.
using System;
using CommunicationServer.Interfaces.Events;

namespace CommunicationServer.Interfaces
{
    /// <summary>Anything sent over a transfer connection: a command document or a file.</summary>
    public interface ITransferObject
    {
        string Name { get; }
    }

    /// <summary>A file carried in memory, such as one received from a terminal.</summary>
    public interface ITransferMemoryStreamFile : ITransferObject
    {
        System.IO.MemoryStream FileInMemory { get; }
    }

    /// <summary>A connection that sends transfer objects and reports what arrives.</summary>
    public interface ITransferServerService
    {
        event EventHandler Connected;
        event EventHandler Disconnected;
        event EventHandler<MessageEventArgs> MessageReceived;
        event EventHandler<ErrorEventArgs> Error;

        void SendMessage(ITransferObject transferObject);
    }
}

namespace CommunicationServer.Interfaces.Events
{
    /// <summary>A transfer object that has arrived.</summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(ITransferObject transferObject)
        {
            this.transferObject = transferObject;
        }

        public ITransferObject transferObject { get; private set; }
    }

    /// <summary>Something received, such as the text of a UDP reply.</summary>
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object value)
        {
            Object = value;
        }

        public object Object { get; private set; }
    }

    /// <summary>A failure of the connection.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }
}
