using CommunicationServer.Interfaces;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Interface for the ProjectTransfer, specially for the service which is contained within.
    /// </summary>
    public interface ITransferClientService : ITransferServerService
    {
        /// <summary>
        /// Gets status of the connection(true = is connected, false = is disconnected).
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets or sets the address to connect to (IPAddress of the target device).
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// Establishes the connection.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects the connection.
        /// </summary>
        void Disconnect(string reason);
    }
}
