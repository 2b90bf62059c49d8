/*
 * Runs a communication task over a UDP client with separate send and listen ports. Start
 * subscribes to terminal replies and failures and opens the client, and Stop closes it and
 * unsubscribes. Each reply string is split, and when its first field is reply=<type> it is handed
 * to DecodeUdpReply. A failure of the client stops the task and reports it as failed. A retry
 * timer, one-shot by default, calls OnRetry for subclasses.
 */
using System;
using System.Threading;
using CommunicationServer.Interfaces.Events;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Transfer.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// Defines all common functions that are needed for Tasks that send BytesCommands.
    /// </summary>
    public abstract class UdpCommunicationTask : CommunicationTask
    {
        private IUdpClientService m_UdpSocketClient;
        private readonly int m_ListenerPort;
        private bool m_IsStarted;
        private readonly int m_SendPort;
        private Timer m_RetryTimer;

        /// <summary>
        /// Defaults are send port 9999 and listener port 9996.
        /// </summary>
        public UdpCommunicationTask(string address, int sendPort = 9999, int listenerPort = 9996) : base(address)
        {
            m_ListenerPort = listenerPort;
            m_SendPort = sendPort;
        }

        protected IUdpClientService UdpSocketClient
        {
            get
            {
                if (m_UdpSocketClient == null)
                {
                    m_UdpSocketClient = new UdpSocketClient(true) { ListenerPort = m_ListenerPort, SendPort = m_SendPort };
                }
                return m_UdpSocketClient;
            }
        }

        protected override void Start()
        {
            if (m_IsStarted)
            {
                return;
            }

            m_IsStarted = true;

            UdpSocketClient.ConnectedTerminalReply += OnConnectedTerminalReply;
            UdpSocketClient.Failed += OnUdpSocketFailed;

            UdpSocketClient.Open();
        }

        protected override void Stop()
        {
            base.Stop();

            if (!m_IsStarted)
            {
                return;
            }
            m_IsStarted = false;

            UdpSocketClient.Close();
            UdpSocketClient.ConnectedTerminalReply -= OnConnectedTerminalReply;
            UdpSocketClient.Failed -= OnUdpSocketFailed;
            // Dropping the client means the next UdpSocketClient read creates a fresh client with
            // the same ports.
            m_UdpSocketClient = null;
        }

        private void OnUdpSocketFailed(object sender, ThreadExceptionEventArgs e)
        {
            // Stop runs before the event, so handlers see the client already closed.
            Stop();
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, e.Exception.Message);
        }

        private void OnConnectedTerminalReply(object sender, EventArgs e)
        {
            var objectEventArgs = e as ObjectEventArgs;
            var reply = objectEventArgs.Object as String;
            ValidateReply(reply);
        }

        private void ValidateReply(string reply)
        {
            // Example: "reply=status;a=1" splits into two fields, and the first splits into
            // "reply" and "status", so replyType is "status"; a first field without exactly one
            // '=' or with another key is ignored.
            string[] returnValues = reply.Split(';');

            if (returnValues.Length > 0)
            {
                string[] commands = returnValues[0].Split('=');
                if (commands.Length == 2)
                {
                    if (commands[0] == "reply")
                    {
                        string replyType = commands[1];
                        // Note the argument order: the commands parameter receives all the ';'
                        // fields, and values receives the key and type pair.
                        DecodeUdpReply(replyType, returnValues, commands);
                    }
                }
            }
        }

        protected virtual void DecodeUdpReply(String replyType, String[] commands, String[] values)
        {
        }

        protected virtual void StartRetryTimer(int dueTime = 1000, int period = Timeout.Infinite)
        {
            // Stopping first leaves the field null, so each call replaces any pending timer; with
            // the default period it fires once, after 1000 ms.
            StopRetryTimer();

            if (m_RetryTimer == null)
            {
                m_RetryTimer = new Timer(OnRetry, null, dueTime,period);
            }
        }

        protected virtual void StopRetryTimer()
        {
            if (m_RetryTimer == null)
            {
                return;
            }

            m_RetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
            m_RetryTimer.Dispose();
            m_RetryTimer = null;
        }

        protected virtual void OnRetry(Object state)
        {
        }
    }
}
