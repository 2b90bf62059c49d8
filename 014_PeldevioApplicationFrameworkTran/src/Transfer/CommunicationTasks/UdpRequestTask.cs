/*
 * Request tasks over UDP that wait first for an acknowledgement and then for a final answer. Start
 * sends the Request text and arms the time-out timer with the ack timeout, or with the full
 * timeout when the ack timeout is zero or less. With a positive retry interval it also resends
 * until DecodeUdpReply sees "ack", after which OnAcknowledged re-arms the timer with the full
 * timeout. Any other status in a reply of the matching name stops both timers and ends the task,
 * as succeeded only for "succeeded". Subclasses supply the request text, and some keep a Result or
 * change what happens after the acknowledgement.
 */
using System;
using System.Linq;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// A UDP request "command=NAME;key=value..." (values URI-escaped) that the terminal first acknowledges
    /// ("reply=NAME;status=ack") and then answers with "status=succeeded" or "status=failed;error=...". The request
    /// is repeated every retry interval until acknowledged.
    /// </summary>
    public abstract class UdpRequestTask : UdpCommunicationTask
    {
        private readonly string m_RequestName;
        private readonly int m_AckTimeout;
        private readonly int m_RetryInterval;
        private readonly int m_Timeout;
        /// <summary>
        /// Written by DecodeUdpReply and read by OnRetry and subclasses; volatile so each read sees
        /// the latest value without a lock.
        /// </summary>
        private volatile bool m_Acknowledged;

        protected UdpRequestTask(string address, string requestName, int sendPort, int listenerPort, int ackTimeout, int retryInterval, int timeout)
            : base(address, sendPort, listenerPort)
        {
            m_RequestName = requestName;
            m_AckTimeout = ackTimeout;
            m_RetryInterval = retryInterval;
            m_Timeout = timeout;
        }

        protected abstract string Request { get; }

        protected bool Acknowledged
        {
            get { return m_Acknowledged; }
        }

        /// <summary>
        /// Keys are taken in pairs; an odd trailing key is dropped, and only values are escaped.
        /// For example, ("startproject", "exe", "C:\a b", "ce", null) gives
        /// "command=startproject;exe=C%3A%5Ca%20b;ce=".
        /// </summary>
        public static string BuildRequest(string name, params string[] keysAndValues)
        {
            string request = "command=" + name;
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                request += ";" + keysAndValues[i] + "=" + Uri.EscapeDataString(keysAndValues[i + 1] ?? string.Empty);
            }
            return request;
        }

        /// <summary>
        /// Returns the text after the first field that starts with "key=", or empty if there is
        /// none. The "=" keeps "dns" from matching "dns1=". Values come back still escaped, so
        /// {"error=Disk%20full"} with key "error" gives "Disk%20full".
        /// </summary>
        protected static string GetValue(string[] fields, string key)
        {
            string field = fields.FirstOrDefault(f => f.StartsWith(key + "=", StringComparison.Ordinal));
            return field == null ? string.Empty : field.Substring(key.Length + 1);
        }

        protected override void Start()
        {
            base.Start();
            // Reset so that a restarted task waits for a fresh acknowledgement.
            m_Acknowledged = false;
            // With an ack timeout of 5000 and a timeout of 60000, the first wait is 5000. With an
            // ack timeout of 0 it is 60000.
            StartTimeOutTimer(m_AckTimeout > 0 ? m_AckTimeout : m_Timeout);
            if (m_RetryInterval > 0)
            {
                // The first resend comes one interval after the first send, then one every
                // interval. An interval of 0 sends the request only once, as the subclasses that
                // pass 0 do.
                StartRetryTimer(m_RetryInterval, m_RetryInterval);
            }
            UdpSocketClient.Send(Address, Request);
        }

        protected override void Stop()
        {
            StopRetryTimer();
            base.Stop();
        }

        protected override void OnRetry(object state)
        {
            if (!m_Acknowledged)
            {
                UdpSocketClient.Send(Address, Request);
            }
        }

        protected override void DecodeUdpReply(string replyType, string[] commands, string[] values)
        {
            // Replies named for any other request are ignored and leave both timers running.
            if (replyType != m_RequestName)
            {
                return;
            }
            string status = GetValue(commands, "status");
            if (status == "ack")
            {
                // Duplicate acks, such as one per resent request, count only once, so
                // OnAcknowledged does not restart the timeout again.
                if (!m_Acknowledged)
                {
                    m_Acknowledged = true;
                    StopRetryTimer();
                    OnAcknowledged();
                }
                return;
            }
            // Any non-ack status is final, including an unknown or missing one, which is treated
            // as failure below.
            StopRetryTimer();
            StopTimeOutTimer();
            if (status == "succeeded")
            {
                OnSucceeded(commands);
                return;
            }
            // A missing error field unescapes to empty, so the generic transfer-failed text is
            // used instead.
            string error = Uri.UnescapeDataString(GetValue(commands, "error"));
            Status = string.IsNullOrEmpty(error) ? TextsIde.TransferFailed : error;
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, Status);
        }

        /// <summary>After the acknowledgement the answer is awaited for the task's timeout.</summary>
        protected virtual void OnAcknowledged()
        {
            StartTimeOutTimer(m_Timeout);
        }

        protected virtual void OnSucceeded(string[] fields)
        {
            RaiseCommunicationTaskFinnished(this);
        }

        protected override void OnTimeOut(object state)
        {
            base.OnTimeOut(state);
            // The retry timer is stopped as well, since it may still be resending an
            // unacknowledged request.
            StopRetryTimer();
            Status = TextsIde.TransferFailed;
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, TextsIde.TransferFailed);
        }
    }

    /// <summary>Closes the running project on the terminal and readies it for a transfer.</summary>
    public class SetTargetInTransferState : UdpRequestTask
    {
        private readonly bool m_UnicodeProjectName;
        private readonly string m_FontFile;

        public SetTargetInTransferState(string address, int sendPort, bool unicodeProjectName, string fontFile, int ackTimeout, int retryInterval, int closeProjectTimeout)
            : base(address, "settransferstate", sendPort, 9996, ackTimeout, retryInterval, closeProjectTimeout)
        {
            m_UnicodeProjectName = unicodeProjectName;
            m_FontFile = fontFile;
        }

        protected override string Request
        {
            // For example, true and "" give "command=settransferstate;unicode=True;fontfile=".
            get { return BuildRequest("settransferstate", "unicode", m_UnicodeProjectName.ToString(), "fontfile", m_FontFile); }
        }
    }

    /// <summary>Starts the project executable on the terminal (none for an empty path). Not aborted by a cancel.</summary>
    public class StartTargetProject : UdpRequestTask
    {
        private readonly string m_ProjectFile;
        private readonly bool m_UnicodeProjectName;
        private readonly bool m_IsWindowsCE;

        public StartTargetProject(string address, string projectFile, bool unicodeProjectName, bool isWindowsCE, int sendPort, int ackTimeout, int timeout)
            : base(address, "startproject", sendPort, 9996, ackTimeout, 0, timeout)
        {
            m_ProjectFile = projectFile;
            m_UnicodeProjectName = unicodeProjectName;
            m_IsWindowsCE = isWindowsCE;
            ShouldNotBeAborted = true;
        }

        protected override string Request
        {
            get { return BuildRequest("startproject", "exe", m_ProjectFile, "unicode", m_UnicodeProjectName.ToString(), "ce", m_IsWindowsCE.ToString()); }
        }
    }

    /// <summary>Reboots the terminal, then asks for its address every getIpTimer until it answers again.</summary>
    public class RebootTarget : UdpRequestTask
    {
        private readonly bool m_StartProjectAfterReboot;
        private readonly bool m_IsPC;
        private readonly int m_GetIpTimer;

        public RebootTarget(string address, bool startProjectAfterReboot, bool isPC, int sendPort, int listenerPort, int ackTimeout, int timeout, int getIpTimer)
            : base(address, "reboot", sendPort, listenerPort, ackTimeout, 0, timeout)
        {
            m_StartProjectAfterReboot = startProjectAfterReboot;
            m_IsPC = isPC;
            m_GetIpTimer = getIpTimer;
        }

        protected override string Request
        {
            get { return BuildRequest("reboot", "start", m_StartProjectAfterReboot.ToString(), "pc", m_IsPC.ToString()); }
        }

        /// <summary>
        /// After the ack, the time-out timer gets the full timeout, and the retry timer, unused
        /// until now, starts polling with getip while the terminal restarts.
        /// </summary>
        protected override void OnAcknowledged()
        {
            base.OnAcknowledged();
            StartRetryTimer(m_GetIpTimer, m_GetIpTimer);
        }

        protected override void OnRetry(object state)
        {
            // Before the ack nothing is sent, so the reboot request itself is never repeated.
            if (Acknowledged)
            {
                UdpSocketClient.Send(Address, BuildRequest("getip"));
            }
        }

        protected override void DecodeUdpReply(string replyType, string[] commands, string[] values)
        {
            // Any getip reply after the ack means the terminal is back, and the task ends as
            // succeeded. A getip reply before the ack goes to the base, which ignores it because
            // its name differs.
            if (replyType == "getip" && Acknowledged)
            {
                StopRetryTimer();
                StopTimeOutTimer();
                RaiseCommunicationTaskFinnished(this);
                return;
            }
            base.DecodeUdpReply(replyType, commands, values);
        }
    }

    /// <summary>Applies new network settings on the terminal; Result is a TerminalInfo with the settings it applied.</summary>
    public class SetTargetIPSettings : UdpRequestTask
    {
        private readonly TerminalInfo m_TerminalInfo;

        public SetTargetIPSettings(string address, TerminalInfo terminalInfo, int sendPort, int listenerPort, int timeout)
            : base(address, "setip", sendPort, listenerPort, timeout, 0, timeout)
        {
            m_TerminalInfo = terminalInfo;
        }

        protected override string Request
        {
            get
            {
                return BuildRequest("setip", "mac", m_TerminalInfo.MacAddress, "dhcp", m_TerminalInfo.Dhcp ? "Yes" : "No",
                    "ip", m_TerminalInfo.IpAddress, "mask", m_TerminalInfo.SubnetMask, "gateway", m_TerminalInfo.DefaultGateway,
                    "dns1", m_TerminalInfo.Dns1, "dns2", m_TerminalInfo.Dns2);
            }
        }

        protected override void OnSucceeded(string[] fields)
        {
            TerminalInfo applied = new TerminalInfo();
            // AssignValues first copies from the requested settings; the network fields are then
            // overwritten from the reply, and a field missing from the reply becomes empty (Dhcp
            // false).
            applied.AssignValues(m_TerminalInfo);
            applied.Dhcp = GetValue(fields, "dhcp") == "Yes";
            applied.IpAddress = GetValue(fields, "ip");
            applied.SubnetMask = GetValue(fields, "mask");
            applied.DefaultGateway = GetValue(fields, "gateway");
            applied.Dns1 = GetValue(fields, "dns1");
            applied.Dns2 = GetValue(fields, "dns2");
            Result = applied;
            base.OnSucceeded(fields);
        }
    }

    /// <summary>Runs a deployment command's program on the terminal, with the project executable's path.</summary>
    public class ExecuteOnTarget : UdpRequestTask
    {
        private readonly TransferDeploymentCommand m_Command;
        private readonly string m_ProjectFile;

        public ExecuteOnTarget(string address, TransferDeploymentCommand command, string projectFile, int sendPort, int listenerPort, int ackTimeout, int timeout)
            : base(address, "execute", sendPort, listenerPort, ackTimeout, 0, timeout)
        {
            m_Command = command;
            m_ProjectFile = projectFile;
        }

        protected override string Request
        {
            get { return BuildRequest("execute", "program", m_Command.Arguments, "project", m_ProjectFile); }
        }
    }
}
