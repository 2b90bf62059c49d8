/*
 * Asks the target at the given address, over UDP, to start or stop its communication server, and
 * reports the outcome as a finished communication task. Start calls the base start and then
 * SendAction. SendAction sets a progress status, arms the timeout timer with m_Timeout and sends
 * the matching UDP request. Replies of either server type go to UdpHandleCommunicationServerReply:
 * an ack keeps waiting, succeeded stops the timer and finishes with Success, and any other value
 * stops the timer and finishes with Failed. If no final reply comes before the timer fires,
 * OnTimeOut finishes the task as Failed.
 */
using Peldevio.ApplicationFramework.Resources.Texts;
using Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer
{
    //====================================================================
    // Description:停止或启动通讯服务器Communication Server

    //====================================================================
    
    public class CommunicationServerAction : UdpCommunicationTask
    {
        private readonly CommunicationServerActionEnum m_Action;

        // 等待收到确认信息的超时时间 (非连接超时)
        private int m_AckTimeout;
        /// <summary>
        /// Milliseconds the whole start or stop may take before OnTimeOut fails the task; the
        /// default of 120000 gives two minutes.
        /// </summary>
        private int m_Timeout;

        //====================================================================
        // 构造函数

        //====================================================================
        
        public CommunicationServerAction(string address, CommunicationServerActionEnum action, int udpSendPort = 9994, int ackTimeout = -1, int timeout = 120000)
            : base(address, udpSendPort, 9996)
        {
            m_Action = action;
            
            m_AckTimeout = ackTimeout;
            m_Timeout = timeout;

            // Set in the constructor, so the task is flagged as not to be aborted from the moment
            // it exists.
            ShouldNotBeAborted = true;
        }

        protected override void Start()
        {
            base.Start();
            SendAction();
        }

        protected override void DecodeUdpReply(string replyType, string[] commands, string[] values)
        {
            switch (replyType)
            {
                // Both reply types go to the same handler, which picks its status text from
                // m_Action, not from the reply type.
                case "startcommunicationserver":
                case "stopcommunicationserver":
                    UdpHandleCommunicationServerReply(commands, values);
                    break;
            }
        }

        protected override void OnTimeOut(object state)
        {
            base.OnTimeOut(state);

            // Stays empty for any action value other than start or stop, and the task then fails
            // with an empty message.
            string status = string.Empty;

            switch (m_Action)
            {
                case CommunicationServerActionEnum.StartCommunicationServer:
                    status = TextsIde.StatusStartingCommunicationServerFailed;
                    break;
                case CommunicationServerActionEnum.StopCommunicationServer:
                    status = TextsIde.StatusStoppingCommunicationServerFailed;
                    break;
            }

            Status = status;
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, status);
        }

        private void SendAction()
        {
            switch (m_Action)
            {
                case CommunicationServerActionEnum.StartCommunicationServer:

                    Status = TextsIde.StatusStartingCommunicationServer;

                    // 开始计时，判断在指定的时间内是否完成任务
                    StartTimeOutTimer(m_Timeout);

                    // The request is sent only after the timer is armed, so a lost or unanswered
                    // request still ends in OnTimeOut.
                    UdpSocketClient.SendStartCommunicationServer(Address);
                    break;

                case CommunicationServerActionEnum.StopCommunicationServer:

                    Status = TextsIde.StatusStoppingCommunicationServer;

                    // 开始计时，判断在指定的时间内是否完成任务
                    StartTimeOutTimer(m_Timeout);

                    UdpSocketClient.SendStopCommunicationServer(Address);
                    break;
            }
        }

        private void UdpHandleCommunicationServerReply(string[] commands, string[] values)
        {
            if (commands.Length > 1)
            {
                // commands[1] is split on '=', and its value decides the outcome, so x=ack gives
                // command[1] == "ack"; replies with one command or none are ignored and the timer
                // keeps running.
                string[] command = commands[1].Split('=');

                // 确认收到请求
                if (command[1] == "ack")
                {
                    // 继续等待回复
                    return;
                }
                else if (command[1] == "succeeded")
                {
                    //停止计时
                    StopTimeOutTimer();

                    if (m_Action == CommunicationServerActionEnum.StartCommunicationServer)
                    {
                        Status = TextsIde.StatusStartedCommunicationServer;
                    }
                    else
                    {
                        Status = TextsIde.StatusStoppedCommunicationServer;
                    }

                    // Success carries an empty message; the result text is only in Status.
                    RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Success, "");
                }
                else
                {
                    //停止计时
                    StopTimeOutTimer();

                    // Any value other than ack or succeeded counts as failure, and the status and
                    // message text differ by action.
                    if (m_Action == CommunicationServerActionEnum.StartCommunicationServer)
                    {
                        Status = TextsIde.StatusStartingCommunicationServerFailed;
                        RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, TextsIde.FailedToStartTheTargetCommunicationServer);
                    }
                    else
                    {
                        Status = TextsIde.StatusStoppingCommunicationServerFailed;
                        RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, TextsIde.StatusStoppingCommunicationServerFailed);
                    }

                    
                }
            }
        }


    }
}
