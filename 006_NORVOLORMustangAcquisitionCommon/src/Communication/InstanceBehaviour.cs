namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The side a connection plays.
    /// </summary>
    public enum InstanceBehaviour
    {
        /// <summary>Waits for a client.</summary>
        Server,

        /// <summary>Connects to a server.</summary>
        Client
    }
}
