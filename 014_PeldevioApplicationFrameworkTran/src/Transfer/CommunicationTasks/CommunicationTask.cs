using System;
using System.Collections;
using System.Threading;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Resources.Texts;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks
{
    /// <summary>
    /// A callable communication task. If this CommunicationTask is not Disposed, Release Events have to be called manually
    /// in the implementing / using class.
    /// </summary>
    public abstract class CommunicationTask : ICommunicationTask, IDisposable
    {
        /// <summary>
        /// One-shot timeout timer; null whenever no timeout is pending.
        /// </summary>
        private Timer m_TimeoutTimer;
        private int m_ProgressPercent;
        private string m_Status;
        private ArrayList m_EventHandlerDelegates = new ArrayList();
        private ArrayList m_CommunicationTaskFinnishedEvents = new ArrayList();
        private bool m_Disposed;

        public CommunicationTask(string address)
        {
            Address = address;
            Retries = 0;
            ShouldNotBeAborted = false;
        }

        /// <summary>
        /// Finalizer path: it only unhooks events, so subscribers are released even if the task is
        /// never disposed explicitly.
        /// </summary>
        ~CommunicationTask()
        {
            Dispose();
        }

        private event EventHandler<CommunicationTaskFinnishedEventArgs> m_CommunicationTaskFinnished;

        private event EventHandler m_StatusChanged;

        private event EventHandler m_ProgressPercentChanged;

        private void ReleaseEvents()
        {
            // Each tracked finished handler is unsubscribed and the list cleared, so the task
            // holds no references to its subscribers afterwards.
            foreach (EventHandler<CommunicationTaskFinnishedEventArgs> finishedHandler in m_CommunicationTaskFinnishedEvents)
            {
                m_CommunicationTaskFinnished -= finishedHandler;
            }
            m_CommunicationTaskFinnishedEvents.Clear();

            // One shared list holds both status and progress handlers; each is removed from both
            // events, and removing a delegate an event does not hold is a no-op.
            foreach (EventHandler eventHandler in m_EventHandlerDelegates)
            {
                m_StatusChanged -= eventHandler;
                m_ProgressPercentChanged -= eventHandler;
            }
            m_EventHandlerDelegates.Clear();
        }

        /// <summary>
        /// The remote address
        /// </summary>
        protected string Address { get; private set; }

        /// <summary>
        /// Result that is set from the implementing class.
        /// </summary>
        protected virtual object Result { get; set; }

        /// <summary>
        /// Number of retries until the job fails.
        /// </summary>
        protected int Retries { get; set; }

        /// <summary>
        /// If this Task should not be aborted externally set this property to true.
        /// </summary>
        protected virtual bool ShouldNotBeAborted { get; set; }

        /// <summary>
        /// The most actual status of this Task
        /// </summary>
        protected virtual string Status
        {
            get { return m_Status; }
            set
            {
                // Setting the same text again raises no StatusChanged.
                if (m_Status == value)
                {
                    return;
                }
                m_Status = value;
                NotifyStatusChanged();
            }
        }

        /// <summary>
        /// The most actual progress percentage of this Task
        /// </summary>
        protected virtual int ProgressPercent
        {
            get { return m_ProgressPercent; }
            set
            {
                // Only a real change of value raises ProgressPercentChanged.
                if (m_ProgressPercent == value)
                {
                    return;
                }
                m_ProgressPercent = value;
                NotifyProgressPercentChanged();
            }
        }

        #region Abstract Methods
        protected abstract void Start();
        #endregion

        #region Virtual Methods

        protected virtual void Stop()
        {
            StopTimeOutTimer();
        }

        /// <summary>
        /// Stops first, so the timeout cannot also fire, then reports Abort to listeners.
        /// </summary>
        protected virtual void Abort()
        {
            Stop();
            RaiseCommunicationTaskFinnished(this, CommunicationTaskState.Abort, TextsIde.AbortingOnUserRequest);
        }

        /// <summary>
        /// Event args carry the given sender; the event's own sender is always this task. With no
        /// subscribers nothing happens.
        /// </summary>
        protected void RaiseCommunicationTaskFinnished(object sender, CommunicationTaskState state = CommunicationTaskState.Success, String message = "")
        {
            if (m_CommunicationTaskFinnished != null)
            {
                m_CommunicationTaskFinnished.Invoke(this, new CommunicationTaskFinnishedEventArgs(sender, state, message));
            }
        }

        protected void StartTimeOutTimer(int milliseconds)
        {
            // Any running timer is disposed first, so a restart replaces the pending timeout
            // instead of adding a second one.
            StopTimeOutTimer();

            if (m_TimeoutTimer == null)
            {
                // Period Infinite makes the timer fire once after the given milliseconds. OnTimeOut
                // runs only when the timeout stops the timer before a reply does.
                m_TimeoutTimer = new Timer(state => { if (StopTimeOutTimer()) OnTimeOut(state); }, null, milliseconds,
                           Timeout.Infinite);
            }
        }

        /// <summary>
        /// Returns true when this call stopped a pending timeout. The timer is taken in one step,
        /// so a reply and the timeout on different threads cannot both stop it.
        /// </summary>
        protected bool StopTimeOutTimer()
        {
            Timer timeoutTimer = Interlocked.Exchange(ref m_TimeoutTimer, null);
            if (timeoutTimer == null)
            {
                return false;
            }

            // The timer is disarmed before disposal, so no further callback is scheduled.
            timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            timeoutTimer.Dispose();
            return true;
        }

        /// <summary>
        /// Called on a thread-pool thread; overrides should call the base to release the timer.
        /// </summary>
        protected virtual void OnTimeOut(Object state)
        {
            StopTimeOutTimer();
        }

        /// <summary>
        /// Repeated calls after the first do nothing.
        /// </summary>
        protected virtual void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            ReleaseEvents();
        }
        #endregion

        #region NotifyMethods

        private void NotifyStatusChanged()
        {
            if (m_StatusChanged != null)
            {
                m_StatusChanged.Invoke(this, new EventArgs());
            }
        }

        private void NotifyProgressPercentChanged()
        {
            if (m_ProgressPercentChanged != null)
            {
                m_ProgressPercentChanged.Invoke(this, new EventArgs());
            }
        }
        #endregion

        #region Implements ICommunicationTask
        void ICommunicationTask.Start()
        {
            Start();
        }

        void ICommunicationTask.Stop()
        {
            Stop();
        }

        void ICommunicationTask.Abort()
        {
            Abort();
        }

        bool ICommunicationTask.ShouldNotBeAborted
        {
            get { return ShouldNotBeAborted; }
        }

        /// <summary>
        /// Raised from the task when the job is finnished
        /// </summary>
        event EventHandler<CommunicationTaskFinnishedEventArgs> ICommunicationTask.CommunicationTaskFinnished
        {
            // Each handler is also tracked, so ReleaseEvents can remove it later.
            add
            {
                m_CommunicationTaskFinnished += value;
                m_CommunicationTaskFinnishedEvents.Add(value);
            }
            remove
            {
                m_CommunicationTaskFinnished -= value;
                m_CommunicationTaskFinnishedEvents.Remove(value);
            }
        }

        event EventHandler ICommunicationTask.StatusChanged
        {
            add
            {
                m_StatusChanged += value;
                m_EventHandlerDelegates.Add(value);
            }
            remove
            {
                m_StatusChanged -= value;
                m_EventHandlerDelegates.Remove(value);
            }
        }

        event EventHandler ICommunicationTask.ProgressPercentChanged
        {
            add
            {
                m_ProgressPercentChanged += value;
                m_EventHandlerDelegates.Add(value);
            }
            remove
            {
                m_ProgressPercentChanged -= value;
                m_EventHandlerDelegates.Remove(value);
            }
        }

        string ICommunicationTask.Status
        {
            get { return Status; }
        }

        int ICommunicationTask.ProgressPercent
        {
            get { return ProgressPercent; }
        }

        string ICommunicationTask.Address
        {
            get { return Address; }
            set { Address = value; }
        }

        object ICommunicationTask.Result
        {
            get { return Result; }
        }

        /// <summary>
        /// If this task has subscribed to events directly it has be assured that they are released when this method is called.
        /// </summary>
        void ICommunicationTask.ReleaseEvents()
        {
            ReleaseEvents();
        }
        #endregion
        #region Implements IDisposable
        void IDisposable.Dispose()
        {
            Dispose();
        }
        #endregion
    }
}
