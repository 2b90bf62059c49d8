/*
 * Sends a queue of project files to a target over TCP, then signals the end of the transfer. Once
 * the connection is up, SendFirstTransferObject records the queue size, dequeues the first file
 * and sends it. Each TransferObject response with a success value dequeues and sends the next
 * file, and an empty queue triggers a TransferReady command. The TransferReady response finishes
 * the task as Success; an error response, an unexpected response type, an IOException while
 * sending or the timer firing finish it as Failed. Each file's target folder mirrors its subfolder
 * below OutputPath, and its send timeout grows with its size.
 */
using CommunicationServer.Interfaces;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;
using Peldevio.ApplicationFramework.Transfer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    //====================================================================
    // Description: 传输应用程序文件

    //====================================================================
    
    public class TransferProjectFiles : TcpCommunicationTask
    {
        /// <summary>
        /// Per-byte part of the send timeout: at 0.005 ms per byte, each 1,000,000 bytes adds 5000
        /// ms.
        /// </summary>
        private const double sendTimeoutMillisecondsPerByte = 0.005;

        private int m_SendFileTimeout = 0;

        /// <summary>
        /// This is the caller's queue object itself, and files are dequeued from it, so it is empty
        /// after a full transfer.
        /// </summary>
        private Queue<string> m_Files;

        private string OutputPath;
        private string TargetPath;

        private string m_CurrentFileName;
        private string m_CurrentFilePath;

        /// <summary>
        /// Set only when the first file is about to be sent; SendFile does nothing while it is
        /// false.
        /// </summary>
        private bool m_IsSendingFiles = false;

        /// <summary>
        /// Queue size taken when the transfer starts, used as the denominator for ProgressPercent.
        /// </summary>
        private int Total
        {
            get;
            set;
        }

        //====================================================================
        // 构造函数

        //====================================================================
        
        public TransferProjectFiles(string address, ref Queue<string> files, string outputPath, string targetPath, int connectToPort = 9994, int sendFileTimeout = 180000)
            : base(address, connectToPort)
        {
            m_Files = files;
            OutputPath = outputPath;
            TargetPath = targetPath;
            m_SendFileTimeout = sendFileTimeout;
        }

        protected override void OnTransferClientServiceConnected(object sender, EventArgs e)
        {
            base.OnTransferClientServiceConnected(sender, e);
            SendFirstTransferObject();
        }

        protected override void OnTimeOut(object state)
        {
            base.OnTimeOut(state);
            // The message names the file most recently passed to SendFile.
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, string.Format(TextsIde.TheTransferFileTimeoutFormatString, m_CurrentFileName));
        }

        protected override void HandleResponse(XmlDocument xmlDocument, CommandParser commandParser)
        {
            switch (commandParser.ResponseType)
            {
                // 返回的传输对象
                case CommandTypes.TransferObject:

                    // Stays null when the response carries an error, or carries neither success
                    // nor error; in that last case nothing more is sent and the task keeps
                    // waiting.
                    ITransferObject transferObject = null;

                    // 传输成功
                    if (commandParser.Success != "")
                    {
                        transferObject = NextTransferObject();

                        // 判断是否已发送完所有的对象
                        if (transferObject == null)
                        {
                            // The queue is drained: NextTransferObject has already set
                            // StatusFinished and 100 percent, and the end is signalled with
                            // TransferReady.
                            SendTransferReady();
                        }
                    }
                    else if (commandParser.Error != "")
                    {
                        // 传输失败
                        Status = commandParser.Error;
                        RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, commandParser.Error);
                    }

                    if (transferObject != null)
                        SendFile(transferObject);

                    break;

                // 传输结束响应
                case CommandTypes.TransferReady:

                    RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Success, "");
                    break;

                default:
                    // Any other response type ends the task as Failed with an empty message.
                    RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, "");
                    break;
            }
        }

        //====================================================================
        // 发送第一个对象

        //====================================================================
        
        private void SendFirstTransferObject()
        {
            ITransferObject transferObject = FirstTransferObject();

            if (transferObject == null)
            {
                // An empty queue goes straight to TransferReady and leaves m_IsSendingFiles false.
                SendTransferReady();
                return;
            }

            m_IsSendingFiles = true;
            SendFile(transferObject);
        }

        //====================================================================
        // 获取第一个传输对象

        //====================================================================
        private ITransferObject FirstTransferObject()
        {
            // Total is set once, here; NextTransferObject returns on Count == 0 before dividing,
            // so an empty queue never divides by zero.
            Total = m_Files.Count;
            return NextTransferObject();
        }

        //====================================================================
        // 获取下一个传输对象

        //====================================================================
        private ITransferObject NextTransferObject()
        {
            if (m_Files.Count == 0)
            {
                Status = TextsIde.StatusFinished;
                ProgressPercent = 100;
                return null;
            }

            // Progress counts the files handed out before this one. With Total 4, the first call
            // gives (4-4)*100/4 = 0 and the second gives (4-3)*100/4 = 25; it reaches 100 only
            // once the queue is empty.
            ProgressPercent = ((Total - m_Files.Count) * 100) / Total;

            string file = m_Files.Dequeue();
            // Kept so that SendFile can size the timeout from the local file.
            m_CurrentFilePath = file;

            return new TransferFile(file, GetTargetPathWithSubDirectory(file));
        }

        private string GetTargetPathWithSubDirectory(string file)
        {
            string directory = Path.GetDirectoryName(file);
            // Files directly in OutputPath, compared case-insensitively, go straight to
            // TargetPath.
            if (OutputPath.ToLower() == directory.ToLower())
            {
                return TargetPath;
            }

            // Length of the part after OutputPath and one separator, taken by position only. For
            // OutputPath C:\out and directory C:\out\sub, start = 10 - 7 = 3, the copy takes "sub"
            // from index 7, and the result is TargetPath combined with sub.
            int start = directory.Length - (OutputPath.Length + 1);
            if (start <= 0)
            {
                // A directory that differs from OutputPath but is no longer than it plus one
                // separator yields an empty target path.
                return string.Empty;
            }

            char[] subDirectory = new char[start];

            directory.CopyTo(OutputPath.Length + 1, subDirectory, 0, start);

            string subDirectoryStr = new string(subDirectory);

            return Path.Combine(TargetPath, subDirectoryStr);
        }

        //====================================================================
        // 发送文件

        //====================================================================
        private void SendFile(ITransferObject transferObject)
        {
            try
            {
                // Does nothing unless the transfer was started through SendFirstTransferObject.
                if (m_IsSendingFiles && transferObject != null)
                {
                    StringBuilder sb = new StringBuilder(TextsIde.StatusSendingObject);
                    m_CurrentFileName = transferObject.Name;
                    sb.Append(m_CurrentFileName);
                    Status = sb.ToString();

                    // The timeout comes from m_CurrentFilePath, which NextTransferObject set for
                    // this same object.
                    int sendTimeout = GetSendTimeoutBasedOnFileSize(m_CurrentFilePath);
                    SendMessage(transferObject, sendTimeout);
                }
            }
            catch (IOException e)
            {
                RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Failed, e.Message);
            }
        }

        private void SendTransferReady()
        {
            CommandParser commandParser = new CommandParser();
            commandParser.CommandType = CommandTypes.TransferReady;
            XmlDocument xmlDocument = commandParser.GetCommandDocument();
            ITransferObject command = new Command(xmlDocument);
            // The end command uses the fixed m_SendFileTimeout, not a size-based value.
            SendMessage(command, m_SendFileTimeout);
        }

        private int GetSendTimeoutBasedOnFileSize(string file)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(file);
                long fileSize = fileInfo.Length;

                double timeoutPerByte = sendTimeoutMillisecondsPerByte;

                // Fixed base of one minute, added to every file's timeout.
                int disconnectTimeout = 60000;

                var targetService = ServiceContainerCF.GetServiceSafe<ITargetService>();
                if (targetService != null)
                {
                    ITargetInfo targetInfo = targetService.CurrentTargetInfo;
                    // Terminals whose name contains QTERM get ten times the per-byte allowance.
                    if (targetInfo != null && targetInfo.Terminal.Name.Contains("QTERM"))
                    {
                        timeoutPerByte = 0.05;
                    }
                }

                // For 10,000,000 bytes this gives 60000 + 10,000,000 * 0.005 = 110000 ms, or 60000
                // + 500000 = 560000 ms at 0.05.
                double timeout = disconnectTimeout + (fileSize * timeoutPerByte);

                // Clamped so that the cast to int cannot overflow.
                if (timeout > Int32.MaxValue)
                {
                    return Int32.MaxValue;
                }
                else
                {
                    return (int)timeout;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or a null terminal, falls back to the
                // constructor's m_SendFileTimeout, 180000 by default.
                return m_SendFileTimeout;
            }
        }
    }
}
