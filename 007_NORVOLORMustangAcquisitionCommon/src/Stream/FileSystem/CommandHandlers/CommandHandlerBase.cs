/*
 * Base for the file system command handlers. It holds the connected stream, the negotiated
 * protocol version and an optional cancellation token. It also turns the status code that follows
 * a response id into either a normal return or a typed .NET exception. Derived handlers write a
 * command to the stream, then read the reply and use these helpers to check its header.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
	internal abstract class CommandHandlerBase
	{
		#region Construction

		/// <summary>
		/// Rejects a null stream. The token keeps its default value, which never signals
		/// cancellation, so the check in CheckResponseHeader does nothing for handlers built this
		/// way.
		/// </summary>
		public CommandHandlerBase(System.IO.Stream stream, short protocolVersion) {
			if (stream == null) {
				throw new ArgumentNullException("stream");
			}
			this.stream = stream;
			this.protocolVersion = protocolVersion;
		}

		public CommandHandlerBase(System.IO.Stream stream, short protocolVersion, CancellationToken cancellationToken)
			: this(stream, protocolVersion) {
			this.cancellationToken = cancellationToken;
		}

		#endregion

		#region Implementation methods

		/// <summary>
		/// Maps each failure status to the closest exception type and puts the command id in the
		/// message; Success returns normally. Example: status 6 is FileNotFound and throws
		/// FileNotFoundException. Unknown (0) and any value outside the enum, such as 99, throw
		/// InvalidOperationException.
		/// </summary>
		protected static void ThrowExceptionFromStatusId(FileSystemProtocol.CommandId commandId, int statusId) {
			switch ((FileSystemProtocol.StatusId)statusId)
			{
				case FileSystemProtocol.StatusId.DirectoryNotFound:
					throw new DirectoryNotFoundException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, directory not found", commandId));
				case FileSystemProtocol.StatusId.DirectoryPathNotProvided:
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, directory path not provided", commandId));
				case FileSystemProtocol.StatusId.DirectoryPathProvidedWhenPredefinedDirectorySpecified:
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, directory path provided when predefined directory specified", commandId));
				case FileSystemProtocol.StatusId.FileAlreadyExists:
					throw new IOException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, file already exists", commandId));
				case FileSystemProtocol.StatusId.FileNameNotProvided:
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, file name not provided", commandId));
				case FileSystemProtocol.StatusId.FileNotFound:
					throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, file not found", commandId));
				case FileSystemProtocol.StatusId.InsufficientSpaceAvailable:
					throw new IOException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, insufficient space available", commandId));
				case FileSystemProtocol.StatusId.OperationFailed:
					throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed", commandId));
				case FileSystemProtocol.StatusId.Success:
					return;
				case FileSystemProtocol.StatusId.Unknown:
				default:
					throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' failed, unidentified status", commandId));
			}
		}

		/// <summary>
		/// Reads the response id and status that start every reply and throws when the id is not
		/// the command's or the status is a failure.
		/// </summary>
		protected void CheckResponseHeader(FileSystemProtocol.CommandId commandId) {
			cancellationToken.ThrowIfCancellationRequested();
			// leaveOpen is true so disposing the reader does not close the shared network stream.
			// BinaryReader reads both fields as little-endian 32-bit integers.
			using (var responseReader = new BinaryReader(stream, FileSystemProtocol.PROTOCOL_ENCODING, true)) {
				var responseId = responseReader.ReadInt32();
				if (responseId != (int)commandId) {
					throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture, "Command '{0}' received unexpected response id ({1})", commandId, responseId));
				}

				ThrowExceptionFromStatusId(commandId, responseReader.ReadInt32());
			}
		}

		#endregion

		#region Properties

		protected System.IO.Stream Stream {
			get { return stream; }
		}

		/// <summary>
		/// Set only by the three-argument constructor.
		/// </summary>
		protected CancellationToken cancellationToken;

		protected System.IO.Stream stream;

		protected short protocolVersion;

		#endregion
	}
}
