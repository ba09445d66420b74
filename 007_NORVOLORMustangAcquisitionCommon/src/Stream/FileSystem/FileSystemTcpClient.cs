/*
 * Client for a remote file system service reached over TCP. The constructor opens the connection
 * and runs the handshake, which records the protocol version agreed with the server. Each public
 * operation then creates a new command handler on that single stream, passing this version, and
 * the handler writes the request and reads the reply. Failures are logged with the component id
 * and the target named by the arguments, then rethrown unchanged. No locking is done here, so one
 * call should finish before the next starts. Dispose closes the stream; later DeleteFile and
 * GetFreeSpace calls then fail because the handler base rejects a null stream.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Platform;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
	public sealed class FileSystemTcpClient : IFileSystemClient, IDisposable
	{
		#region Construction

		/// <summary>
		/// On Mono, console-bound messages use the "Console" logger; on other platforms logConsole
		/// is the class logger itself.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="This code runs on Linux and Windows and the log behaviour is different between these platforms.")]
		static FileSystemTcpClient()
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

		/// <summary>
		/// componentId and clientId must be non-blank. portNumber is passed to IPEndPoint
		/// unchecked, and IPEndPoint throws for values outside 0 to 65535.
		/// </summary>
		public FileSystemTcpClient(IPAddress ipAddress, int portNumber, string componentId, ComponentType componentType, string clientId) {
			if (ipAddress == null) {
				throw new ArgumentNullException("ipAddress");
			}

			if (String.IsNullOrWhiteSpace(componentId)) {
				throw new ArgumentException("A component id must be provided", "componentId");
			}

			if (String.IsNullOrWhiteSpace(clientId)) {
				throw new ArgumentException("A client id must be provided", "clientId");
			}

			logConsole.DebugFormat("[FileSystemTcpClient {0}] Create, clientId: {1}", componentId, clientId);

			this.ipAddress = ipAddress;
			this.portNumber = portNumber;
			this.componentId = componentId;
			this.componentType = componentType;
			this.clientId = clientId;

			// Runs last because the handshake inside Connect sends componentId, componentType and
			// clientId, which must already be stored.
			Connect();
		}

		#endregion

		#region Properties

		private static readonly ILog log;

        private static readonly ILog logConsole;
        
        private string clientId;

		private string componentId;

		private ComponentType componentType;

		private IPAddress ipAddress;

		private int portNumber;

		/// <summary>
		/// Zero until negotiation completes inside the constructor; every command handler then
		/// receives the negotiated value.
		/// </summary>
		private short protocolVersion;

		private System.IO.Stream stream;

		private TcpStreamProvider tcpStreamProvider;

		/// <summary>
		/// GetStream connects and calls NegotiateDelegate before returning, so stream is assigned
		/// only after protocolVersion is known.
		/// </summary>
		private void Connect() {
			var ipEndPoint = new IPEndPoint(ipAddress, portNumber);
			tcpStreamProvider = new TcpStreamProvider(ipEndPoint, NegotiateDelegate);
			stream = tcpStreamProvider.GetStream();
		}

		/// <summary>
		/// Exceptions from closing the stream are ignored. Both references end up null, so a second
		/// call does nothing.
		/// </summary>
		private void Disconnect() {
			if (stream != null)
			{
				try
				{
					stream.Dispose();
				}
				catch
				{
				}
				finally
				{
					stream = null;
				}
			}
			if (tcpStreamProvider != null)
			{
				tcpStreamProvider = null;
			}
		}

		#region IDisposable implementation

		/// <summary>
		/// Only disconnects; handlers are created per call and not kept, so there is nothing else
		/// to release.
		/// </summary>
		private void Dispose(bool disposing) {
			if (disposing) {
				log.DebugFormat("[FileSystemTcpClient {0}] Disposing", componentId);
				Disconnect();
			}
		}

		#endregion

		/// <summary>
		/// Uses the freshly connected stream passed in, not the field, because the field is
		/// assigned only after GetStream returns.
		/// </summary>
		private void NegotiateDelegate(System.IO.Stream stream) {
			var commandHandler = new InitialHandshakeCommandHandler(stream);
			commandHandler.Negotiate(this.componentId, this.componentType, this.clientId);
			this.protocolVersion = commandHandler.NegotiatedProtocolVersion;

			logConsole.InfoFormat("[FileSystemTcpClient {0}] Negotiation complete, protocol version: {1}", componentId, protocolVersion);
		}

		#endregion

		#region Public methods

		#region IDisposable implementation

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Every operation follows the same pattern: a new handler per call, logging on failure,
		/// and a bare throw that keeps the original stack trace. The handler rejects
		/// DirectoryId.Specific here because this overload sends no path.
		/// </summary>
		public void DeleteFile(DirectoryId directoryId, string fileName, FileType fileType) {
			try
			{
				var commandHandler = new DeleteFileCommandHandler(stream, protocolVersion);

				commandHandler.DeleteFile(directoryId, fileName, fileType);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to delete file '{1}' of type {2} from directory '{3}': {4}", componentId, fileName, fileType, directoryId, e.Message);
                throw;
            }
		}

		/// <summary>
		/// The explicit-path form; the handler checks that both path and file name are non-blank
		/// before anything is sent.
		/// </summary>
		public void DeleteFile(string directoryPath, string fileName, FileType fileType) {
			try
			{
				var commandHandler = new DeleteFileCommandHandler(stream, protocolVersion);

				commandHandler.DeleteFile(directoryPath, fileName, fileType);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to delete file '{1}' of type {2} from directory '{3}': {4}", componentId, fileName, fileType, directoryPath, e.Message);
                throw;
            }
		}

		/// <summary>
		/// Returns only the free byte count; the echoed directory that the handler stores is
		/// dropped with the handler.
		/// </summary>
		public ulong GetFreeSpace(DirectoryId directoryId) {
			try
			{
				var commandHandler = new GetFreeSpaceCommandHandler(stream, protocolVersion);

				return commandHandler.GetFreeSpace(directoryId);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to get free space for directory '{1}': {2}", componentId, directoryId, e.Message);
                throw;
            }
		}

		/// <summary>
		/// Explicit-path form; a blank path is rejected by the handler and logged here before being
		/// rethrown.
		/// </summary>
		public ulong GetFreeSpace(string directoryPath) {
			try
			{
				var commandHandler = new GetFreeSpaceCommandHandler(stream, protocolVersion);

				return commandHandler.GetFreeSpace(directoryPath);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to get free space for directory '{1}': {2}", componentId, directoryPath, e.Message);
                throw;
            }
		}

		/// <summary>
		/// Any exception raised by the handler call is logged here with the file type and the
		/// directory, then rethrown.
		/// </summary>
		public IEnumerable<DirectoryEntryDescriptor> ReadDirectory(DirectoryId directoryId, FileType fileType, bool includeDirectories) {
			try
			{
				var commandHandler = new ReadDirectoryCommandHandler(stream, protocolVersion);

				return commandHandler.ReadDirectory(directoryId, fileType, includeDirectories);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to read files of type {1} from directory '{2}': {3}", componentId, fileType, directoryId, e.Message);
                throw;
            }
		}

		public IEnumerable<DirectoryEntryDescriptor> ReadDirectory(string path, FileType fileType, bool includeDirectories) {
			try
			{
				var commandHandler = new ReadDirectoryCommandHandler(stream, protocolVersion);

				return commandHandler.ReadDirectory(path, fileType, includeDirectories);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to read files of type {1} from directory '{2}': {3}", componentId, fileType, path, e.Message);
                throw;
            }
		}

		/// <summary>
		/// Returns the handler's byte array as it is; the same log-and-rethrow wrapping applies.
		/// </summary>
		public byte[] ReadFile(DirectoryId directoryId, string fileName, FileType fileType) {
			try
			{
				var commandHandler = new ReadFileCommandHandler(stream, protocolVersion);

				return commandHandler.ReadFile(directoryId, fileName, fileType);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to read file '{1}' of type {2} from directory '{3}': {4}", componentId, fileName, fileType, directoryId, e.Message);
                throw;
            }
		}

		public byte[] ReadFile(string directoryPath, string fileName, FileType fileType) {
			try
			{
				var commandHandler = new ReadFileCommandHandler(stream, protocolVersion);

				return commandHandler.ReadFile(directoryPath, fileName, fileType);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to read file '{1}' of type {2} from directory '{3}': {4}", componentId, fileName, fileType, directoryPath, e.Message);
                throw;
            }
		}

		/// <summary>
		/// overwriteExisting and fileContents pass through unchanged; the log line names the target
		/// but not the content size.
		/// </summary>
		public void WriteFile(DirectoryId directoryId, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents) {
			try
			{
				var commandHandler = new WriteFileCommandHandler(stream, protocolVersion);

				commandHandler.WriteFile(directoryId, fileName, fileType, overwriteExisting, fileContents);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to write file '{1}' of type {2} to directory '{3}': {4}", componentId, fileName, fileType, directoryId, e.Message);
                throw;
            }
		}

		public void WriteFile(string directoryPath, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents) {
			try
			{
				var commandHandler = new WriteFileCommandHandler(stream, protocolVersion);

				commandHandler.WriteFile(directoryPath, fileName, fileType, overwriteExisting, fileContents);
			}
			catch (Exception e)
            {
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "[FileSystemTcpClient {0}] Failed to write file '{1}' of type {2} to directory '{3}': {4}", componentId, fileName, fileType, directoryPath, e.Message);
                throw;
            }
		}

		#endregion
	}
}
