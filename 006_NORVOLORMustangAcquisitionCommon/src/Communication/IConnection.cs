using System;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// A point-to-point connection between two processes, described by its connection information.
    /// </summary>
    public interface IConnection : IDisposable
    {
        /// <summary>
        /// Gets the information the connection was created from.
        /// </summary>
        ConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// Gets a value indicating whether a peer is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the stream shared with the peer.
        /// </summary>
        Stream CommunicationStream { get; }

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        ConnectionStatus Status { get; }

        /// <summary>
        /// Checks the connection: a client sends a ping and waits for its echo, a server answers one ping.
        /// </summary>
        /// <returns><c>true</c> if the ping succeeded (client) or is being listened for (server).</returns>
        bool Ping();
    }
}
