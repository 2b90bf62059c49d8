/*
 * Holds one TCP connection to a terminal. Connect opens it and starts a background reader thread
 * that raises MessageReceived for every object TransferFraming.Read returns. SendMessage writes
 * framed objects under a lock so that concurrent senders do not interleave their bytes. When the
 * reader ends, unless Disconnect caused it or a later Connect replaced its connection, it reports
 * any exception as Error, closes, and raises Disconnected.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Interfaces;
using ErrorEventArgs = CommunicationServer.Interfaces.Events.ErrorEventArgs;

namespace Peldevio.ApplicationFramework.Transfer
{
    /// <summary>Where the transfer connection of a terminal goes.</summary>
    public class SocketClientSettings
    {
        public string Address { get; set; }
        public int Port { get; set; }
    }

    public enum TcpTransferState
    {
        NotConnected,
        Connecting,
        Connected
    }

    /// <summary>
    /// The TCP transfer connection to a terminal: sends command documents and files, and raises MessageReceived
    /// for each object the terminal sends back (framed as TransferFraming describes).
    /// </summary>
    public class SocketClient : ITransferClientService
    {
        private readonly object m_SendLock = new object();
        /// <summary>
        /// Replaced on each successful Connect. Each reader thread compares its own client with
        /// this field to tell whether it is still the current connection.
        /// </summary>
        private TcpClient m_Client;
        private NetworkStream m_Stream;
        /// <summary>
        /// Set by Disconnect so that the reader's failure on the closed socket is reported neither
        /// as Error nor as a second Disconnected.
        /// </summary>
        private volatile bool m_Disconnecting;

        public SocketClient()
        {
            Settings = new SocketClientSettings();
        }

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler<MessageEventArgs> MessageReceived;
        public event EventHandler<ErrorEventArgs> Error;

        public SocketClientSettings Settings { get; private set; }

        public string Address
        {
            get { return Settings.Address; }
            set { Settings.Address = value; }
        }

        public bool IsConnected
        {
            get { return m_Client != null && m_Client.Connected; }
        }

        /// <summary>Connects; Connected is raised on success, Error on failure.</summary>
        public void Connect()
        {
            try
            {
                m_Disconnecting = false;
                TcpClient client = new TcpClient();
                client.Connect(Settings.Address, Settings.Port);
                // The fields change only after TcpClient.Connect succeeds; a failed attempt raises
                // Error and leaves them as they were.
                m_Client = client;
                m_Stream = client.GetStream();
                // The new client is captured so the reader can later check whether it still owns
                // the connection.
                Thread reader = new Thread(() => ReadMessages(client, m_Stream)) { IsBackground = true, Name = "SocketClient" };
                // Replies are handled on this thread, and a download may then ask the user which files to keep
                // (a WPF dialog, which needs a single-threaded apartment).
                reader.SetApartmentState(ApartmentState.STA);
                reader.Start();
            }
            catch (Exception e)
            {
                Raise(Error, new ErrorEventArgs(e));
                return;
            }
            // Raised outside the try, so an exception from a Connected handler reaches the caller
            // instead of being reported as Error.
            Raise(Connected, EventArgs.Empty);
        }

        /// <summary>Closes the connection; Disconnected is raised with the reason as sender (this client when there is none).</summary>
        public void Disconnect(string reason)
        {
            m_Disconnecting = true;
            Close();
            EventHandler handler = Disconnected;
            if (handler != null)
            {
                handler(string.IsNullOrEmpty(reason) ? (object)this : reason, EventArgs.Empty);
            }
        }

        public void SendMessage(ITransferObject transferObject)
        {
            // A local copy keeps a concurrent Close, which nulls the field, from changing the
            // stream between the null check and the write.
            NetworkStream stream = m_Stream;
            if (stream == null)
            {
                throw new InvalidOperationException("Not connected to " + Settings.Address);
            }
            lock (m_SendLock)
            {
                TransferFraming.Write(stream, transferObject);
            }
        }

        private void ReadMessages(TcpClient client, Stream stream)
        {
            try
            {
                string targetDirectory;
                ITransferObject received;
                // A null result ends the loop, as when the terminal closes the connection.
                while ((received = TransferFraming.Read(stream, out targetDirectory)) != null)
                {
                    // Handlers run on this reader thread, so the next object is not read until
                    // they return.
                    Raise(MessageReceived, new MessageEventArgs(received));
                }
            }
            catch (Exception e)
            {
                // An exception after Disconnect, or in a reader whose connection a later Connect
                // replaced, is dropped.
                if (!m_Disconnecting && client == m_Client)
                {
                    Raise(Error, new ErrorEventArgs(e));
                }
            }
            // This check also runs after a clean end of stream, so a terminal closing the
            // connection raises Disconnected with this client as sender.
            if (!m_Disconnecting && client == m_Client)
            {
                Close();
                Raise(Disconnected, EventArgs.Empty);
            }
        }

        private void Close()
        {
            TcpClient client = m_Client;
            // The fields are cleared before closing, so IsConnected turns false and SendMessage
            // throws instead of writing to a closing stream.
            m_Client = null;
            m_Stream = null;
            if (client != null)
            {
                client.Close();
            }
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
