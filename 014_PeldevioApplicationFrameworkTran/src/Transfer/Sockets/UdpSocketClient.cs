/*
 * Sends ASCII text requests over UDP to an address on SendPort, and, when built for listening,
 * receives ASCII replies on ListenerPort on a background thread and passes each one to
 * ConnectedTerminalReply wrapped in ObjectEventArgs. Open binds the socket and starts the receive
 * loop, and Close clears the shared m_Client field before closing the socket, which ends that
 * loop. Send also works before Open through a one-time client. Exceptions caught in Open, Send and
 * the receive loop go to Failed instead of the caller.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Transfer.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer
{
    /// <summary>
    /// Sends UDP requests to terminals on SendPort and, when listening, raises ConnectedTerminalReply for every
    /// reply that arrives on ListenerPort.
    /// </summary>
    public class UdpSocketClient : IUdpClientService
    {
        /// <summary>
        /// Decides whether Open binds ListenerPort and starts the receive thread; otherwise the
        /// socket binds port 0, which lets the system choose a free port.
        /// </summary>
        private readonly bool m_Listen;
        /// <summary>
        /// Read by the receive thread on every pass: its loop runs only while this still refers to
        /// the client it was started with.
        /// </summary>
        private UdpClient m_Client;

        public UdpSocketClient(bool listen)
        {
            m_Listen = listen;
        }

        public event EventHandler ConnectedTerminalReply;
        public event EventHandler<ThreadExceptionEventArgs> Failed;

        public int ListenerPort { get; set; }
        public int SendPort { get; set; }

        public void Open()
        {
            try
            {
                UdpClient client = new UdpClient();
                // Must be set before Bind; it lets a new socket bind a listener port that an
                // earlier, still-closing socket holds.
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client.EnableBroadcast = true;
                client.Client.Bind(new IPEndPoint(IPAddress.Any, m_Listen ? ListenerPort : 0));
                // Assigned before the thread starts, because Receive compares its client with
                // m_Client and would otherwise stop at once.
                m_Client = client;
                if (m_Listen)
                {
                    new Thread(() => Receive(client)) { IsBackground = true, Name = "UdpSocketClient" }.Start();
                }
            }
            catch (Exception e)
            {
                OnFailed(e);
            }
        }

        public void Close()
        {
            UdpClient client = m_Client;
            // Cleared before closing so the receive loop, whose blocked Receive throws on close,
            // sees a different client and does not report that exception.
            m_Client = null;
            if (client != null)
            {
                client.Close();
            }
        }

        public void Send(string address, string request)
        {
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                // Read once so a Close on another thread between the null check and the send
                // cannot cause a null dereference.
                UdpClient client = m_Client;
                if (client == null)
                {
                    // Before Open, a temporary client sends from a system-chosen port and is
                    // disposed at once, so any reply to it is lost.
                    using (UdpClient once = new UdpClient())
                    {
                        once.EnableBroadcast = true;
                        once.Send(bytes, bytes.Length, address, SendPort);
                    }
                    return;
                }
                client.Send(bytes, bytes.Length, address, SendPort);
            }
            catch (Exception e)
            {
                OnFailed(e);
            }
        }

        public void SendStartCommunicationServer(string address)
        {
            Send(address, "command=startcommunicationserver");
        }

        public void SendStopCommunicationServer(string address)
        {
            Send(address, "command=stopcommunicationserver");
        }

        private void Receive(UdpClient client)
        {
            while (client == m_Client)
            {
                try
                {
                    // Receive fills this with the sender, but only the reply text is passed on.
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    string reply = Encoding.ASCII.GetString(client.Receive(ref remote));
                    EventHandler handler = ConnectedTerminalReply;
                    if (handler != null)
                    {
                        // An exception thrown by a handler is caught below, reported through
                        // Failed, and ends the receive loop.
                        handler(this, new ObjectEventArgs(reply));
                    }
                }
                catch (Exception e)
                {
                    // Closing the client ends the wait for a reply; only other failures are reported.
                    if (client == m_Client)
                    {
                        OnFailed(e);
                    }
                    return;
                }
            }
        }

        private void OnFailed(Exception e)
        {
            EventHandler<ThreadExceptionEventArgs> handler = Failed;
            if (handler != null)
            {
                handler(this, new ThreadExceptionEventArgs(e));
            }
        }
    }
}
