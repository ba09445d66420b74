using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The side of a connection that waits for a client.
    /// </summary>
    public interface IServerConnection : IConnection
    {
        /// <summary>
        /// Raised when a client has connected.
        /// </summary>
        event EventHandler<EventArgs> Connected;

        /// <summary>
        /// Starts waiting for a client.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the server and drops its client.
        /// </summary>
        void Stop();
    }
}
