/*
 * Runs a communication task over a TCP transfer client. Start hooks the client's events and
 * connects, subclasses send commands through SendMessage with a timeout, and Stop unhooks the
 * events and disconnects. TcpTransferState tracks NotConnected, Connecting and Connected. The
 * error and disconnect handlers ignore events once the state is NotConnected, so an error followed
 * by a disconnect gives one Failed report. m_IsStarted pairs Start with Stop so the events are
 * hooked and unhooked once each. Subclasses supply HandleResponse and may override the backup,
 * file and connection hooks.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;
using ErrorEventArgs = CommunicationServer.Interfaces.Events.ErrorEventArgs;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// Defines all common functions that are needed for Tasks that send Tcp Commands.
    /// </summary>
    public abstract partial class TcpCommunicationTask : CommunicationTask
    {
        protected ITransferClientService m_TransferClientService;
        private readonly int m_ConnectToPort;
        private bool m_IsStarted;

        public TcpCommunicationTask(string address, int connectToPort = 9994)
            : base(address)
        {
            m_ConnectToPort = connectToPort;
            ReasonForDisconnection = string.Empty;
            TcpTransferState = TcpTransferState.NotConnected;
        }

        /// <summary>
        /// Created on first use with the task's Address and port; later changes to Address do not
        /// reach a client that already exists.
        /// </summary>
        protected ITransferClientService TransferClientService
        {
            get
            {
                if (m_TransferClientService == null)
                {
                    m_TransferClientService = new SocketClient {Settings = {Address = Address, Port = m_ConnectToPort}};
                }
                return m_TransferClientService;
            }
        }

        /// <summary>
        /// Passed to the client's Disconnect when Stop runs; it is empty unless a subclass sets it.
        /// </summary>
        protected string ReasonForDisconnection { get; set; }

        protected TcpTransferState TcpTransferState { get; private set; }
        #region Implements CommunicationTask
        /// <summary>
        /// Connects to the Client
        /// </summary>
        protected override void Start()
        {
            // A second Start while started does nothing; a Connect that throws unhooks the events,
            // resets the flag so Start can be called again, and ends the task as failed.
            if (m_IsStarted)
            {
                return;
            }
            m_IsStarted = true;

            HookEvents();

            try
            {
                TcpTransferState = TcpTransferState.Connecting;
                // Waits one second before the connect attempt, holding the calling thread.
                Thread.Sleep(1000);
                TransferClientService.Connect();
            }
            catch (Exception ex)
            {
                m_IsStarted = false;
                UnhookEvents();
                Status = TextsIde.StatusError;
                TcpTransferState = TcpTransferState.NotConnected;
                RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, ex.Message);
            }
        }

        private void HookEvents()
        {
            TransferClientService.Connected += OnTransferClientServiceConnected;
            TransferClientService.Disconnected += OnTransferClientServiceDisconnected;
            TransferClientService.MessageReceived += OnTransferClientServiceMessageReceived;
            // Uses the field directly; the property reads above have already created the client,
            // so it is not null here.
            m_TransferClientService.Error += OnTransferClientServiceError;
        }

        private void UnhookEvents()
        {
            TransferClientService.Connected -= OnTransferClientServiceConnected;
            TransferClientService.Disconnected -= OnTransferClientServiceDisconnected;
            TransferClientService.MessageReceived -= OnTransferClientServiceMessageReceived;
            m_TransferClientService.Error -= OnTransferClientServiceError;
        }

        /// <summary>
        /// Disconnects from the Client. Disables all specific timer and sets timers to null.
        /// </summary>
        protected override void Stop()
        {
            // The timeout timer is stopped even when the task was never started.
            base.Stop();

            if (!m_IsStarted)
            {
                return;
            }
            m_IsStarted = false;

            UnhookEvents();

            try
            {
                // Any exception from Disconnect is dropped, so Stop returns normally after
                // unhooking.
                TransferClientService.Disconnect(ReasonForDisconnection);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnTransferClientServiceConnected(Object sender, EventArgs e)
        {
            // Subclasses that override this call it to record the Connected state, as
            // BackupFileFromTarget does before sending.
            TcpTransferState = TcpTransferState.Connected;
        }
        #endregion
        protected void SendMessage(ITransferObject command, int timeout)
        {
            try
            {
                // The timer starts before the send, so a quick reply still finds it to stop; if
                // the send throws, the exception is dropped and the running timer ends the task
                // through OnTimeOut.
                StartTimeOutTimer(timeout);
                TransferClientService.SendMessage(command);
            }
            catch (Exception)
            {
            }
        }

        #region ClientServiceHandlingFunctions
        /// <summary>
        /// Every subclass must supply this; BackupFileFromTarget ends the task as failed when the
        /// parser carries an error.
        /// </summary>
        protected abstract void HandleResponse(XmlDocument xmlDocument, CommandParser commandParser);

        /// <summary>
        /// Empty by default; override it to handle a file backup reply.
        /// </summary>
        protected virtual void HandleFileBackupResponse(XmlDocument xmlDocument, CommandParser commandParser)
        {
        }

        protected virtual void HandleTransferMemoryStreamFile(MessageEventArgs e, ITransferObject transferObject)
        {
        }

        protected virtual void OnTransferClientServiceError(Object sender, ErrorEventArgs e)
        {
            // Errors after the task has already failed or disconnected are dropped, so the
            // finished event is not raised again.
            if (TcpTransferState == TcpTransferState.NotConnected)
            {
                return;
            }

            // Each error with retries left uses one retry and reconnects after one second instead
            // of failing; a reconnect that throws fails with its own error.
            if (Retries > 0)
            {
                Retries -= 1;
                Thread.Sleep(1000);
                try
                {
                    TransferClientService.Connect();
                    return;
                }
                catch (Exception ex)
                {
                    e = new ErrorEventArgs(ex);
                }
            }

            Status = TextsIde.StatusError;
            TcpTransferState = TcpTransferState.NotConnected;
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, e.Error.Message);
        }

        private void OnTransferClientServiceDisconnected(object sender, EventArgs e)
        {
            if (TcpTransferState == TcpTransferState.NotConnected)
            {
                return;
            }
            
            TcpTransferState = TcpTransferState.NotConnected;

            // A string sender is taken as the disconnection reason and becomes both the status and
            // the failure message; otherwise the message is empty.
            if (sender is String)
            {
                Status = sender.ToString();
                RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, sender.ToString());
            }
            else
            {
                Status = TextsIde.StatusDisconnected;
                RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, "");
            }
        }
        #endregion
    }
}
