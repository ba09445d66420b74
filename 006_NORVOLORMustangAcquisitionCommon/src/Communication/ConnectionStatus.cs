namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The state of a connection.
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>No peer is connected.</summary>
        Disconnected,

        /// <summary>A peer is connected.</summary>
        Connected,

        /// <summary>The connection is busy waiting for a ping.</summary>
        NotAvailable
    }
}
