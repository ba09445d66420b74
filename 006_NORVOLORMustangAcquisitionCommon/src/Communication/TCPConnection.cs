using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// A connection over a TCP socket. A server listens on the port of its uri and takes one client.
    /// </summary>
    public sealed class TCPConnection : Connection
    {
        private TcpListener listener;
        private TcpClient client;

        /// <summary>
        /// Creates a TCP connection for the connection information given.
        /// </summary>
        /// <param name="connectionInfo">The net.tcp uri and behaviour of the connection.</param>
        public TCPConnection(ConnectionInfo connectionInfo)
            : base(connectionInfo)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the peer is connected. A socket that is readable with
        /// nothing to read has lost its peer.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                var socket = client?.Client;
                try
                {
                    return socket != null && socket.Connected && !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the stream of the connected socket, or null before a peer is connected.
        /// </summary>
        public override Stream CommunicationStream
        {
            get { return client?.GetStream(); }
        }

        /// <summary>
        /// Closes the connection to the server.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            Close();
        }

        /// <summary>
        /// Stops listening and drops the client.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            Close();
        }

        /// <inheritdoc/>
        protected override void StartClient(Uri uri)
        {
            var tcpClient = new TcpClient();
            tcpClient.Connect(uri.Host, uri.Port);
            client = tcpClient;
        }

        /// <inheritdoc/>
        protected override void StartServer(Uri uri)
        {
            listener = new TcpListener(IPAddress.Any, uri.Port);
            listener.Start();
            listener.AcceptTcpClientAsync().ContinueWith(
                task =>
                {
                    client = task.Result;
                    RaiseConnected();
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        private void Close()
        {
            listener?.Stop();
            listener = null;
            client?.Close();
            client = null;
        }
    }
}
