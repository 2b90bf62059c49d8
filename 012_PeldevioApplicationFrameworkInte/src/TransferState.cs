using System;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>Whether a project transfer is under way.</summary>
    public enum TransferState
    {
        Idle,
        Busy
    }
}

namespace Peldevio.ApplicationFramework.Interfaces.Events
{
    /// <summary>Raised when a transfer ends, telling whether it succeeded.</summary>
    public class TransferFinishedEvent : EventArgs
    {
        public TransferFinishedEvent(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }

        public bool IsSuccessful { get; private set; }
    }
}
