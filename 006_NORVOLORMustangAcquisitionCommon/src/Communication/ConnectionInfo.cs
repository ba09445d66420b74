using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// A class describing how to create an IConnection
    /// </summary>
    /// <remarks>
    /// This class allows us to specify what the connection should look like
    /// and allows us to be stronly typed about it.
    /// </remarks>
    public sealed class ConnectionInfo
    {
        /// <summary>
        /// The values are stored without any checks, and none of the properties can be changed
        /// afterwards.
        /// </summary>
        public ConnectionInfo(System.Uri uri, ConnectionProtocol connectionProtocol, InstanceBehaviour connectionBehaviour, string clientId)
        {
            ConnectionProtocol = connectionProtocol;
            Uri = uri;
            InstanceBehaviour = connectionBehaviour;
            ClientId = clientId;
        }

        public string ClientId { get; }
        public ConnectionProtocol ConnectionProtocol { get; }
        public InstanceBehaviour InstanceBehaviour { get; }
        public Uri Uri { get; }
    }
}
