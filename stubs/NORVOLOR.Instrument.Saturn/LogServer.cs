// Stand-in for the instrument's log service (the LogServer that 007's LogClientConnection
// connects to), a device service that can't be had here. It answers the handshake with its
// system name and chosen compression, keeps the journal entries a client sends, and, having no
// sensor data of its own to send, sends only the end marker.
namespace NORVOLOR.Instrument.Saturn
{
    using System.Collections.Generic;
    using System.Net.Sockets;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary;

    /// <summary>
    /// The instrument's log service.
    /// </summary>
    public class LogServer : InstrumentServer
    {
        private const int EndMarker = -1;

        private readonly List<object> journal = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LogServer"/> class.
        /// </summary>
        public LogServer(LogFormatter.LogCompressType compression)
        {
            Compression = compression;
        }

        /// <summary>
        /// Gets the compression the service asks its clients to use for data.
        /// </summary>
        public LogFormatter.LogCompressType Compression { get; }

        /// <summary>
        /// Gets the entries received from clients.
        /// </summary>
        public IList<object> Journal
        {
            get
            {
                lock (journal)
                {
                    return journal.ToArray();
                }
            }
        }

        /// <summary>
        /// Answers the client's <see cref="LogMsgStart"/>, then receives its entries until its end marker.
        /// </summary>
        protected override void Serve(TcpClient client)
        {
            var connection = new LogTcpRdWr { ConnectionHandle = client };
            if (!(connection.LogTcpRecvCtl() is LogMsgStart))
            {
                return;
            }

            connection.LogTcpSendCtl(new LogMsgStart(Compression));
            connection.UsingCompression = Compression;
            connection.LogTcpSendData(EndMarker);

            object entry;
            while ((entry = connection.LogTcpRecvData()) != null && !EndMarker.Equals(entry))
            {
                lock (journal)
                {
                    journal.Add(entry);
                }
            }
        }
    }
}
