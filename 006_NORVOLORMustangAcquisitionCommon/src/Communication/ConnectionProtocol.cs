namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The transport of a connection.
    /// </summary>
    public enum ConnectionProtocol
    {
        /// <summary>A TCP socket.</summary>
        TCP,

        /// <summary>A named pipe on this machine.</summary>
        NamedPipe
    }
}
