using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// A connection over a named pipe on this machine, named after the path of its net.pipe uri.
    /// </summary>
    public sealed class NamedPipeConnection : Connection
    {
        private PipeStream pipe;

        /// <summary>
        /// Creates a named pipe connection for the connection information given.
        /// </summary>
        /// <param name="connectionInfo">The net.pipe uri and behaviour of the connection.</param>
        public NamedPipeConnection(ConnectionInfo connectionInfo)
            : base(connectionInfo)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the peer is connected.
        /// </summary>
        public override bool IsConnected
        {
            get { return pipe != null && pipe.IsConnected; }
        }

        /// <summary>
        /// Gets the pipe, or null before the connection is started.
        /// </summary>
        public override Stream CommunicationStream
        {
            get { return pipe; }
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
        /// Stops the server and drops its client.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            Close();
        }

        /// <inheritdoc/>
        protected override void StartClient(Uri uri)
        {
            var client = new NamedPipeClientStream(".", PipeName(uri), PipeDirection.InOut, PipeOptions.Asynchronous);
            client.Connect(CONNECTION_TIMEOUT_MS);
            pipe = client;
        }

        /// <inheritdoc/>
        protected override void StartServer(Uri uri)
        {
            var server = new NamedPipeServerStream(PipeName(uri), PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            pipe = server;
            server.WaitForConnectionAsync(CancellationTokenSource.Token).ContinueWith(
                task => RaiseConnected(),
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

        private static string PipeName(Uri uri)
        {
            return uri.AbsolutePath.Trim('/').Replace('/', '.');
        }

        private void Close()
        {
            pipe?.Dispose();
            pipe = null;
        }
    }
}
