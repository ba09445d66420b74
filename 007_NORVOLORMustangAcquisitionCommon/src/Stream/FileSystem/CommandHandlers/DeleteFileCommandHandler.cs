/*
 * Sends a delete-file request over the file system protocol stream, waits for its reply and raises
 * an exception for any failure status. On success, the server's echo of directory id, path and
 * file name is stored in the public properties.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
using System;
using System.Globalization;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
	internal class DeleteFileCommandHandler : CommandHandlerBase
	{
		#region Construction

		public DeleteFileCommandHandler(System.IO.Stream stream, short protocolVersion)
		: base(stream, protocolVersion) {
		}

		#endregion

		#region Properties

		public DirectoryId DirectoryId { get; private set; }

		public string DirectoryPath { get; private set; }

		public string FileName { get; private set; }


		#endregion

		#region Public methods

		/// <summary>
		/// Names a predefined directory and sends an empty path, so passing DirectoryId.Specific
		/// here always fails validation.
		/// </summary>
		public void DeleteFile(DirectoryId directoryId, string fileName, FileType fileType) {
			DeleteFile(directoryId, String.Empty, fileName, fileType);
		}

		public void DeleteFile(string directoryPath, string fileName, FileType fileType) {
			DeleteFile(DirectoryId.Specific, directoryPath, fileName, fileType);
		}

		#endregion

		#region Implementation methods

		/// <summary>
		/// Both checks run before anything is written, so invalid arguments leave the stream
		/// untouched and the protocol in step.
		/// </summary>
		private void DeleteFile(DirectoryId directoryId, string directoryPath, string fileName, FileType fileType) {
			if ((directoryId == DirectoryId.Specific) && String.IsNullOrWhiteSpace(directoryPath)) {
				throw new ArgumentException("A directory path must be provided when directoryId is Specific", "directoryPath");
			}

			if (String.IsNullOrWhiteSpace(fileName)) {
				throw new ArgumentException("A file name must be provided", "fileName");
			}

			// The command is built in memory and written to the network in one call. Layout: sync
			// byte, int32 command id, int16 directory id, length-prefixed path and file name in
			// the protocol encoding, int16 file type.
			using (var commandStream = new MemoryStream())
			using (var commandWriter = new BinaryWriter(commandStream, FileSystemProtocol.PROTOCOL_ENCODING, true)) {
				commandWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
				commandWriter.Write((int)FileSystemProtocol.CommandId.DeleteFile);
				commandWriter.Write((short)directoryId);
				commandWriter.Write(directoryPath);
				commandWriter.Write(fileName);
				commandWriter.Write((short)fileType);
				commandWriter.Flush();

				commandStream.WriteTo(stream);
				commandStream.Flush();
			}

			using (var responseReader = new BinaryReader(stream, FileSystemProtocol.PROTOCOL_ENCODING, true)) {
				var responseId = responseReader.ReadInt32();
				if (responseId != (int)FileSystemProtocol.CommandId.DeleteFile) {
					throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture, "Delete file command received unexpected response id ({0})", responseId));
				}

				var statusId = responseReader.ReadInt32();
                
				ThrowExceptionFromStatusId(FileSystemProtocol.CommandId.DeleteFile, statusId);
				
				// These fields follow the header only on Success. On any other status
				// ThrowExceptionFromStatusId has already thrown, so they are never read.
				this.DirectoryId = (DirectoryId)responseReader.ReadInt16();
				DirectoryPath = responseReader.ReadString();
				FileName = responseReader.ReadString();
			}
		}

		#endregion
	}
}
