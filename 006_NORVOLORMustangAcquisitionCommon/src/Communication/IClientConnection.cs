namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The side of a connection that connects to a server.
    /// </summary>
    public interface IClientConnection : IConnection
    {
        /// <summary>
        /// Connects to the server.
        /// </summary>
        void Connect();

        /// <summary>
        /// Closes the connection to the server.
        /// </summary>
        void Disconnect();
    }
}
