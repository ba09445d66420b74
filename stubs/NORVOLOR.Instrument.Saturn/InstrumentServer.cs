// Stand-in for the instrument, a device that can't be had here: the base of its TCP services,
// each listening on 127.0.0.1 at a port that the caller chooses.
namespace NORVOLOR.Instrument.Saturn
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// One instrument service: accepts connections on this machine and serves each on its own thread.
    /// </summary>
    public abstract class InstrumentServer : IDisposable
    {
        private TcpListener listener;

        /// <summary>
        /// Gets the port the service listens on, once started.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Starts listening on 127.0.0.1 at <paramref name="port"/> (0 picks a free port).
        /// </summary>
        /// <returns>The port listened on.</returns>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptConnections) { IsBackground = true }.Start();
            return Port;
        }

        /// <summary>
        /// Stops listening; open connections end when their clients close them.
        /// </summary>
        public void Dispose()
        {
            listener?.Stop();
        }

        /// <summary>
        /// Serves one connection until it ends.
        /// </summary>
        protected abstract void Serve(TcpClient client);

        private void AcceptConnections()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    new Thread(() => ServeUntilClosed(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void ServeUntilClosed(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Serve(client);
                }
                catch (IOException)
                {
                    // The client closed the connection.
                }
            }
        }
    }
}
