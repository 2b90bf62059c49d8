/*
 * Defines a flags enum of communication task outcomes and the contract for a disposable
 * communication task. The task is started, stopped or aborted, reports status, progress and
 * completion through events, and exposes a target address and a result object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.BatchBuild.Interfaces;
using Peldevio.ApplicationFramework.Interfaces.Events;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// The values are distinct bits, so outcomes can be combined with bitwise OR; Unknown (0) means
    /// no bit is set.
    /// </summary>
    [Flags]
    public enum CommunicationTaskState
    {
        Unknown = 0,
        Success = 1,
        Failed = 2,
        Abort = 4,
    }

    /// <summary>
    /// Base interface of Peldevio Transfering
    /// </summary>

    public interface ICommunicationTask : IDisposable
    {
        event EventHandler<CommunicationTaskFinnishedEventArgs> CommunicationTaskFinnished;
        event EventHandler StatusChanged;
        event EventHandler ProgressPercentChanged;

        string Status { get; }
        int ProgressPercent { get; }
        string Address { get; set; }
        void Start();
        void Stop();
        void ReleaseEvents();
        object Result { get; }
        void Abort();
        bool ShouldNotBeAborted { get; }
    }
}
