using System;
using System.Net;
using System.Net.Sockets;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// Contains a number of factory methods which allow connection information and connections to be
    /// created in a structured fashion. It also includes methods that allow the kind of connection
    /// uri to be determined.
    /// </summary>
    public static class ConnectionFactory
    {
        /// <summary>
        /// A string representating the ip loop-back address
        /// </summary>
        /// <remarks>
        /// Normally this address is turned into the string "localhost"
        /// </remarks>
        private const string LOOPBACK_ADDRESS = "127.0.0.1";

        /// <summary>
        /// A string representing the host name that is translated to the ip loop-back address.
        /// </summary>
        private const string LOOPBACK_HOST = "localhost";

        /// <summary>
        /// Returns connection information built from the session, host and fragments provided
        /// </summary>
        /// <param name="sessionId">A unique identifier for this session</param>
        /// <param name="behaviour">The instance behaviour</param>
        /// <param name="host">The host to connect to</param>
        /// <param name="fragments">Path fragments appended to the uri</param>
        /// <param name="clientId">The client ID (optional)</param>
        /// <returns>The connection information for the resulting uri.</returns>
        /// <remarks>
        /// A loop-back host ('127.0.0.1' or 'localhost') gives a net.pipe uri and NamedPipe connectivity.
        /// Any other host gives a net.tcp uri on a free port and TCP connectivity.
        /// </remarks>
        public static ConnectionInfo ConnectionInfoObject(
            string sessionId,
            InstanceBehaviour behaviour,
            string host,
            string fragments,
            string clientId)
        {
            ConnectionProtocol connectionType;
            var uriString = string.Empty;

            // The host comparison is exact and case-sensitive, so only these two spellings give a
            // named pipe.
            if (host == LOOPBACK_ADDRESS || host == LOOPBACK_HOST)
            {
                connectionType = ConnectionProtocol.NamedPipe;
                // Fragments are appended straight after the session ID, so they must start with
                // "/" if a path separator is wanted.
                uriString = FormattableString.Invariant($"net.pipe://{host}/{sessionId}{fragments}");
            }
            else
            {
                // The port is found on loopback and then released. Another process may take it
                // before it is used, and it is used with a different host.
                var port = FreeTcpPort();
                connectionType = ConnectionProtocol.TCP;
                uriString = FormattableString.Invariant($"net.tcp://{host}:{port}/{sessionId}{fragments}");
            }

            var uri = new Uri(uriString);
            return new ConnectionInfo(uri, connectionType, behaviour, clientId);
        }

        /// <summary>
        /// Returns connection information for the Uri provided
        /// </summary>
        /// <param name="uri">An absolute uri used to create the endpoint</param>
        /// <param name="behaviour">The instance behaviour</param>
        /// <param name="clientId">The client ID of the user of this connection.</param>
        /// <returns>The connection information for the uri.</returns>
        /// <remarks>
        /// A loop-back host ('127.0.0.1' or 'localhost') gives NamedPipe connectivity,
        /// any other host gives TCP connectivity.
        /// </remarks>
        public static ConnectionInfo ConnectionInfoObject(Uri uri, InstanceBehaviour behaviour, string clientId)
        {
            ConnectionProtocol connectionType;
            // This uses the same loopback test as the overload above, but here it is applied to
            // the parsed Uri host.
            if (uri.Host == LOOPBACK_ADDRESS || uri.Host == LOOPBACK_HOST)
            {
                connectionType = ConnectionProtocol.NamedPipe;
            }
            else
            {
                connectionType = ConnectionProtocol.TCP;
            }

            return new ConnectionInfo(uri, connectionType, behaviour, clientId);
        }

        /// <summary>
        /// Returns a connection object for the connection information provided
        /// </summary>
        /// <param name="connectionInfo">Well-known information about the connection to use.</param>
        /// <returns>A connection object for the connection specified by the connection information.</returns>
        /// <remarks>
        /// The TCP protocol gives a tcp connection, the NamedPipe protocol gives a NamedPipe connection.
        /// </remarks>
        public static T ConnectionObject<T>(ConnectionInfo connectionInfo) where T : IConnection
        {
            switch (connectionInfo.ConnectionProtocol)
            {
                case ConnectionProtocol.TCP:
                    // The cast to T throws at runtime if the concrete connection type does not
                    // implement T.
                    return (T)(IConnection)new TCPConnection(connectionInfo);
                case ConnectionProtocol.NamedPipe:
                    return (T)(IConnection)new NamedPipeConnection(connectionInfo);
                default:
                    // This throws for any protocol other than TCP or NamedPipe.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Allocate an available (ephemeral port) and return the port number
        /// </summary>
        /// <returns>A port number according to the OS ephemeral port range</returns>
        private static int FreeTcpPort()
        {
            // Port 0 makes the operating system pick a free ephemeral port. Stopping the listener
            // releases it at once.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
