/*
 * Carries the outcome of a finished communication task to CommunicationTaskFinnished handlers: the
 * object that reported it, a Success, Failed or Abort state, and a message, all fixed at
 * construction.
 */
using System;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Interfaces
{
    public class CommunicationTaskFinnishedEventArgs : EventArgs
    {
        private readonly object m_Sender;
        private readonly CommunicationTaskState m_State;
        private readonly String m_Message;
     
        /// <summary>
        /// Defaults to Success with an empty message, so a plain success report passes only the
        /// sender.
        /// </summary>
        public CommunicationTaskFinnishedEventArgs(object sender, CommunicationTaskState state = CommunicationTaskState.Success, String message = "")
        {
            m_Sender = sender;
            m_State = state;
            m_Message = message;
        }

        public object Sender
        {
            get { return m_Sender; }
        }

        public CommunicationTaskState State
        {
            get { return m_State; }
        }

        public String Message
        {
            get { return m_Message; }
        }
    }
}
