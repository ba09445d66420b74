using System;
using System.Net.Sockets;
using System.Threading;

// The LogClientConnection  establish a connection with LogServer.
// The communication protocol, per a handshake, is established at that time.
// Then the journal or environmental data starts to flow.
// When a -1/null is sent to remote end, stop sending.
// Note that the connection is still open, waiting for -1/null 
// When a -1/null is received from remote end, it terminates receiving and close the connection.
// Note that in general, data sento from client are journalized system logs, 
// while data from server are summaries of enviromental data from sensors.

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    /// <summary>
    /// Client end of a log connection. The constructors block until a TCP connection exists and,
    /// for the handshake overloads, until the server's LogMsgStart reply arrives.
    /// </summary>
    public class LogClientConnection : LogTcpRdWr, IDisposable
    {
        public String ServerSystemName { get; set; }

        private String serviceAddr;

        private int port;

        // to have better control of graceful shutdown since the communication are via two independent threads
        // one thread waits for the other to close the connection
        // if not supported, we do a blocking recv
        private bool waitForServer = true;


        /// <summary>
        /// Initializes a new instance of the <see cref="LogClientConnection"/> class.
        /// constructor for client program to connect to server to get data
        /// </summary>
        /// <param name="serviceAddr">address/host to connect.</param>
        /// <param name="servicePort">The port listened by server.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="logArgs">The arguments sent to the server with the handshake.</param>
        /// <param name="timeoutInMilliSeconds">The timeout sent to the server with the handshake.</param>
        public LogClientConnection(String serviceAddr, int servicePort, LogFormatter.LogMsgType logType, Object logArgs, int timeoutInMilliSeconds)
        {
            this.serviceAddr = serviceAddr;
            this.port = servicePort;
            waitForServer = true;

            // connection to server and form a handshake
            this.StartDataConnection(logType, logArgs, timeoutInMilliSeconds);
        }

        /// <summary>
        /// Same as above, but waitForServer picks whether a refused connection is retried once per
        /// second (true) or rethrown at once (false).
        /// </summary>
        public LogClientConnection(String serviceAddr, int servicePort, LogFormatter.LogMsgType logType, Object logArgs, int timeoutInMilliSeconds, bool waitForServer)
        {
            this.serviceAddr = serviceAddr;
            this.port = servicePort;
            this.waitForServer = waitForServer;

            // connection to server and form a handshake
            this.StartDataConnection(logType, logArgs, timeoutInMilliSeconds);
        }

        /// <summary>
        /// constructor for client to open a tcp connections only.
        /// </summary>
        /// <param name="serviceAddr">The service addr.</param>
        /// <param name="servicePort">The service port.</param>
        public LogClientConnection(String serviceAddr, int servicePort)
        {
            this.serviceAddr = serviceAddr;
            this.port = servicePort;
            waitForServer = true;
            // Socket only, no handshake, so UsingCompression keeps its default of plain and
            // ServerSystemName stays null.
            this.OpenTcpConection();
        }

        public LogClientConnection(String serviceAddr, int servicePort, bool waitForServer)
        {
            this.serviceAddr = serviceAddr;
            this.port = servicePort;
            this.waitForServer = waitForServer;
            this.OpenTcpConection();
        }

        /// <summary>
        /// Opens the TCP conection. This is blocking if no one has started the server counterpart
        /// </summary>
        private void OpenTcpConection()
        {
            // Only a SocketException with waitForServer set is retried, with no limit on attempts.
            // Host lookup failures are SocketExceptions too, so an unresolvable name also loops.
            // Every other exception propagates.
            bool looping = true;
            while (looping)
            {
                try
                {
                    this.ConnectionHandle = new TcpClient(serviceAddr, port);
                    looping = false;
                }
                catch (Exception ex)
                {
                    if (ex is System.Net.Sockets.SocketException && waitForServer)
                    {
                        Console.WriteLine("No server at {0} ready, retrying in 1 seconds ...port {1}", serviceAddr, port);
                        Thread.Sleep(1 * 1000);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // non deferred close, for thread safeness
            var lingerOption = new LingerOption(false, 0);
            // Linger disabled: Close returns without waiting for unsent data to be delivered.
            this.ConnectionHandle.LingerState = lingerOption;
            // Disables Nagle so small control messages go out at once instead of being held back
            // to coalesce.
            this.ConnectionHandle.NoDelay = true;
        }

        /// <summary>
        /// Starts the data connection.
        /// we do not assume there is an server exists yet.
        /// if not, loop until one comes up.
        /// </summary>
        private void StartDataConnection(LogFormatter.LogMsgType logType, Object logArgs, int timeoutInMilliSeconds)
        {
            this.OpenTcpConection();

            // handshake with server
            LogMsgStart logMsgStart = new LogMsgStart(logArgs, logType, timeoutInMilliSeconds);
            // The handshake always travels uncompressed on the Ctl path, because compression is
            // only known from the server's reply.
            this.LogTcpSendCtl(logMsgStart);

            // LogTcpRecvCtl turns a closed connection, an I/O error or a deserialization failure
            // into null, so all of those end up here.
            Object responseObj = this.LogTcpRecvCtl();
            if (responseObj == null)
            {
                throw new System.IO.EndOfStreamException("Server closed the connection?");
            }

            logMsgStart = responseObj as LogMsgStart;
            // Versions are compared as exact strings, so "2.0" and "2.00" count as a mismatch.
            if (LogMsgStart.LogServicesVersion != logMsgStart.Version)
            {
                var msgBuilder = new System.Text.StringBuilder();
                msgBuilder.AppendFormat("Version Mismatch: client {0}, server {1}", LogMsgStart.LogServicesVersion, logMsgStart.Version);
                throw new ArgumentException(msgBuilder.ToString());
            }

            this.ServerSystemName = logMsgStart.SystemName;
            // From here on LogTcpSendData/LogTcpRecvData use the compression the server chose; Ctl
            // messages stay plain.
            this.UsingCompression = logMsgStart.LogCompressed;

            Console.WriteLine("Connected to {0}, compression {1}", this.ServerSystemName, this.UsingCompression);
        }

        #region IDisposable Support

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="LogClientConnection"/> class.
        /// </summary>
        ~LogClientConnection()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources for a tcp connection
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose closes the socket; the finalizer path (disposing false)
            // does nothing. Nulling the handle makes a repeated Dispose a no-op.
            if (disposing && this.ConnectionHandle != null)
            {
                this.ConnectionHandle.Close();
                this.ConnectionHandle = null;
            }
        }
        #endregion
    }
}
