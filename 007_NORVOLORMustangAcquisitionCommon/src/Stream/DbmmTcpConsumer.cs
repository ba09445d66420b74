/*
 * Connects to a TCP data port, sends the client id as a one-line handshake and reads one reply
 * line; after Start, a long-running background task reads into a fixed-size buffer and passes the
 * bytes to a caller-supplied handler. The handler returns how many bytes it consumed. Unconsumed
 * bytes are moved to the front of the buffer, and the next read appends after them. The connection
 * is opened in the constructor, so Start can follow at once. Stop cancels the shared token source;
 * Dispose cancels, waits briefly for the loop, then closes the stream and releases the token
 * source.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Platform;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream
{
	public sealed class DbmmTcpConsumer : IDisposable
	{
		#region Construction

		/// <summary>
		/// On Mono, console-bound messages go through the logger named "Console"; elsewhere the
		/// class logger fills both roles, so logConsole messages land in the same log.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="This code runs on Linux and Windows and the log behaviour is different between these platforms.")]
		static DbmmTcpConsumer()
		{
			log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

			if (Platform.Platform.IsMono)
			{
				logConsole = LogManager.GetLogger("Console");
			}
			else
			{
				logConsole = log;
			}
		}

		public DbmmTcpConsumer(IPAddress ipAddress, int dataPortNumber, int bufferSizeBytes, DataHandler dataHandlerDelegate, Object dataHandlerContext, string clientId) {
			if (ipAddress == null) {
				throw new ArgumentNullException("ipAddress");
			}
			if (dataHandlerDelegate == null) {
				throw new ArgumentNullException("dataHandlerDelegate");
			}
			if (String.IsNullOrWhiteSpace(clientId)) {
				throw new ArgumentException("A client id must be provided", "clientId");
			}

			log.DebugFormat("[DbmmTcpConsumer {0}] Create", clientId);

			this.IPAddress = ipAddress;
			this.DataPortNumber = dataPortNumber;
			this.BufferSizeBytes = bufferSizeBytes;
			this.DataHandlerDelegate = dataHandlerDelegate;
			this.DataHandlerContext = dataHandlerContext;
			this.CancellationTokenSource = new CancellationTokenSource();
			this.ClientId = clientId;

			// Must run after every field is set, because the handshake runs synchronously inside
			// GetStream and writes ClientId to the server; a failed connection or handshake
			// surfaces as an exception from this constructor.
			Connect();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Size of the single array ReadLoop allocates; it bounds how many unconsumed bytes the
		/// handler can leave behind between reads.
		/// </summary>
		private int BufferSizeBytes { get; set; }

		/// <summary>
		/// Shared by Start, ReadLoop and Stop; cancelling it ends the loop by making the wait on
		/// the pending read throw OperationCanceledException.
		/// </summary>
		private CancellationTokenSource CancellationTokenSource { get; set; }

		private string ClientId { get; set; }

		/// <summary>
		/// GetStream connects and runs NegotiateDelegate before returning, so DataStream is only
		/// assigned once the handshake reply line has been read.
		/// </summary>
		private void Connect() {
			var ipEndPoint = new IPEndPoint(this.IPAddress, this.DataPortNumber);
			this.TcpStreamProvider = new TcpStreamProvider(ipEndPoint, this.NegotiateDelegate);
			this.DataStream = this.TcpStreamProvider.GetStream();
		}

		private Object DataHandlerContext { get; set; }

		private DataHandler DataHandlerDelegate { get; set; }

		private int DataPortNumber { get; set; }

		private System.IO.Stream DataStream { get; set; }

		/// <summary>
		/// Exceptions from closing the stream are ignored. Both references end up null, so a second
		/// call does nothing.
		/// </summary>
		private void Disconnect() {
			if (this.DataStream != null) {
				try {
					this.DataStream.Dispose();
				} catch {
				} finally {
					this.DataStream = null;
				}
			}
			if (this.TcpStreamProvider != null) {
				this.TcpStreamProvider = null;
			}
		}

		/// <summary>
		/// Null until Start; Dispose waits on it and then clears it.
		/// </summary>
		public Task ReadLoopTask { get; private set; }

		#endregion

		#region Implementation methods

		private static readonly ILog log;

		#region IDisposable implementation

		/// <summary>
		/// Order matters: cancel first so the loop stops reading, wait up to one second for it to
		/// finish, and only then close the stream it reads from. A timeout is logged, not thrown.
		/// </summary>
		private void Dispose(bool disposing) {
			if (disposing) {
				log.DebugFormat("[DbmmTcpConsumer {0}] Disposing", this.ClientId);

				Stop();

				try {
					if (this.ReadLoopTask != null) {
						// If Start ran with a token that was already cancelled, the task ended
						// cancelled and Wait throws; the surrounding catch absorbs that.
						bool completed = this.ReadLoopTask.Wait(TimeSpan.FromMilliseconds(1000));
						this.ReadLoopTask = null;
						if (!completed)
                            logConsole.WarnFormat("[DbmmTcpConsumer {0}] Read loop task termination timed out", this.ClientId);
					}
				} catch {
				}

				Disconnect();

				if (this.CancellationTokenSource != null) {
					this.CancellationTokenSource.Dispose();
					this.CancellationTokenSource = null;
				}
			}
		}

		private static readonly ILog logConsole;

		#endregion

		#region IPAddress property

		private IPAddress IPAddress { get; set; }

		#endregion

		#region NegotiateDelegate method

		/// <summary>
		/// Handshake: sends the client id as one line, then reads a single reply line. The writer
		/// is not disposed, because disposing it would close the network stream.
		/// </summary>
		private void NegotiateDelegate(System.IO.Stream stream) {
			var sw = new StreamWriter(stream);
			sw.WriteLine(this.ClientId);
			sw.Flush();

			// Reading byte by byte leaves any bytes after the newline in the network stream for
			// ReadLoop; a buffered reader could pull them out and lose them.
			this.NegotiationData = ReadLineUnbuffered(stream);
		}

		/// <summary>
		/// Collects bytes up to but not including '\n', decodes them as UTF-8 and strips one
		/// trailing '\r'. For the bytes 'O','K','\r','\n' it returns "OK". End of stream before any
		/// byte gives null; end of stream after some bytes returns what was read.
		/// </summary>
		private static string ReadLineUnbuffered(System.IO.Stream stream) {
			using (var bytes = new MemoryStream()) {
				int b;
				while ((b = stream.ReadByte()) != -1 && b != '\n') {
					bytes.WriteByte((byte)b);
				}
				if (b == -1 && bytes.Length == 0) {
					return null;
				}
				var line = Encoding.UTF8.GetString(bytes.ToArray());
				return line.EndsWith("\r", StringComparison.Ordinal) ? line.Substring(0, line.Length - 1) : line;
			}
		}

		#endregion

		#region NegotiationData property

		#pragma warning disable 169 // Don't complain about the negotiation data field (used only in debugging) never being used
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Want to keep the data in case we need it for debugging.  Can't have a set only property!")]
		private string NegotiationData { get; set; }
		#pragma warning restore 169 // Restore "Field ... is never used" compiler warning.

		#endregion

		#region ReadLoop method

		/// <summary>
		/// Runs on the task created by Start; the consumer arrives as the state object because the
		/// method is static.
		/// </summary>
		private static void ReadLoop(Object state) {
			var p = (DbmmTcpConsumer)state;

			// Used only in the cancellation log message; ulong keeps long-running totals from
			// overflowing.
			ulong totalBytesReceived = 0;

			var buffer = new byte[p.BufferSizeBytes];
			var bytesInBuffer = 0;

            int bytesReceived;
            int totalBytesInBuffer;
            var bIsFirstTry = true;

            try {
                logConsole.InfoFormat("[DbmmTcpConsumer {0}] Connecting to dbmm, ip: {1}, port: {2}", p.ClientId, p.IPAddress, p.DataPortNumber);

                var cancellationToken = p.CancellationTokenSource.Token;
				while (!cancellationToken.IsCancellationRequested) {
					// Space left after the carried-over bytes. When the handler consumes nothing
					// and the buffer is full, this is zero; the loop then relies on the read
					// returning zero and stops.
					var queryLength = buffer.Length - bytesInBuffer;

					var readTask = p.DataStream.ReadAsync(buffer, bytesInBuffer, queryLength, cancellationToken);
					// Waiting with the token lets Stop interrupt a blocked read; the resulting
					// OperationCanceledException is caught below.
					readTask.Wait(cancellationToken);
					bytesReceived = readTask.Result;

					if (bytesReceived == 0) {
						logConsole.DebugFormat("[DbmmTcpConsumer {0}] Connection closed or buffer full with nothing consumed", p.ClientId);
						break;
					}

					totalBytesReceived += (ulong)bytesReceived;

					totalBytesInBuffer = bytesInBuffer + bytesReceived;

                    // A zero-byte read with an empty buffer means the peer has closed the
                    // connection. A zero-byte read ends the loop before this point.
                    if (totalBytesInBuffer > 0) {
                        // The handler sees every valid byte, carried-over bytes first, and returns
                        // how many it consumed from the start of the buffer.
                        var bytesProcessed = p.DataHandlerDelegate(buffer, totalBytesInBuffer, p.DataHandlerContext);

                        bytesInBuffer = totalBytesInBuffer - bytesProcessed;

                        if (0 < bytesInBuffer) {
                            // Moves the unconsumed tail to the front. Example: with a 1024-byte
                            // buffer, 100 carried bytes plus 300 read gives 400; if the handler
                            // returns 350, the 50 bytes at offset 350 are copied to offset 0 and
                            // the next read asks for 974 bytes at offset 50.
                            Buffer.BlockCopy(buffer, bytesProcessed, buffer, 0, bytesInBuffer);
                        }
                    } else if (bIsFirstTry) {
                        bIsFirstTry = false;
                        logConsole.DebugFormat("[DbmmTcpConsumer {0}] No bytes to process!", p.ClientId);
                    }
				}

				log.DebugFormat("[DbmmTcpConsumer {0}] ReadLoop ended", p.ClientId);
			} catch (OperationCanceledException) {
				// Reached when Stop cancels during a read, so it is logged as information rather
				// than as an error.
				logConsole.InfoFormat("[DbmmTcpConsumer {0}] Canceled, total bytes received: {1}", p.ClientId, totalBytesReceived);
			} catch (Exception e) {
				// Any other failure ends the loop after logging, so the task completes without a
				// fault and Dispose's wait does not throw for it.
				logConsole.Error(String.Format(CultureInfo.InvariantCulture, "[DbmmTcpConsumer {0}] Exception in ReadLoop: {1}", p.ClientId, e.Message), e);
			}
		}

		#endregion

		#region TcpStreamProvider property

		private TcpStreamProvider TcpStreamProvider { get; set; }

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Starts the read loop on a dedicated long-running task. If the token is already
		/// cancelled, the task ends cancelled without running ReadLoop.
		/// </summary>
		public void Start() {
			log.DebugFormat("[DbmmTcpConsumer {0}] Start", this.ClientId);

			this.ReadLoopTask = Task.Factory.StartNew(ReadLoop, this, this.CancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>
		/// Only signals cancellation; it neither waits for the loop nor closes the connection,
		/// which Dispose does. Exceptions from Cancel, including those thrown by callbacks
		/// registered on the token, are ignored.
		/// </summary>
		public void Stop() {
			log.DebugFormat("[DbmmTcpConsumer {0}] Stop", this.ClientId);

			try {
				if (this.CancellationTokenSource != null) {
					this.CancellationTokenSource.Cancel();
				}
			} catch {
			}
		}

		#region IDisposable implementation

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#endregion
	}
}
