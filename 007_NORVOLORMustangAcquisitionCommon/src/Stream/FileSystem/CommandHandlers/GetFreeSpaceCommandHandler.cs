/*
 * Asks the server, over the file system protocol stream, how many bytes are free in a directory
 * named either by a predefined id or by an explicit path. The reply echoes the directory, which is
 * stored in the properties, followed by the free byte count, which is returned.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
using System;
using System.Globalization;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
	internal class GetFreeSpaceCommandHandler : CommandHandlerBase
	{
		#region Construction

		public GetFreeSpaceCommandHandler(System.IO.Stream stream, short protocolVersion)
		: base(stream, protocolVersion) {
		}

		#endregion

		#region Properties

		public DirectoryId DirectoryId { get; private set; }

		public string DirectoryPath { get; private set; }

		#endregion

		#region Public methods

		/// <summary>
		/// Sends an empty path with the predefined id, so DirectoryId.Specific is rejected with
		/// this overload.
		/// </summary>
		public ulong GetFreeSpace(DirectoryId directoryId) {
			return GetFreeSpace(directoryId, String.Empty);
		}

		public ulong GetFreeSpace(string directoryPath) {
			return GetFreeSpace(DirectoryId.Specific, directoryPath);
		}

		#endregion

		#region Implementation methods

		private ulong GetFreeSpace(DirectoryId directoryId, string directoryPath) {
			if ((directoryId == DirectoryId.Specific) && String.IsNullOrWhiteSpace(directoryPath)) {
				throw new ArgumentException("A directory path must be provided when directoryId is Specific", "directoryPath");
			}

			using (var commandStream = new MemoryStream())
			using (var commandWriter = new BinaryWriter(commandStream, FileSystemProtocol.PROTOCOL_ENCODING, true)) {
				// Same framing as the other commands: sync byte, int32 command id, int16 directory
				// id, then the length-prefixed path.
				commandWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
				commandWriter.Write((int)FileSystemProtocol.CommandId.GetFreeSpace);
				commandWriter.Write((short)directoryId);
				commandWriter.Write(directoryPath);
				commandWriter.Flush();

				commandStream.WriteTo(stream);
				commandStream.Flush();
			}

			using (var responseReader = new BinaryReader(stream, FileSystemProtocol.PROTOCOL_ENCODING, true)) {
				var responseId = responseReader.ReadInt32();
				if (responseId != (int)FileSystemProtocol.CommandId.GetFreeSpace) {
					throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture, "Get free space command received unexpected response id ({0})", responseId));
				}

				var statusId = responseReader.ReadInt32();

				ThrowExceptionFromStatusId(FileSystemProtocol.CommandId.GetFreeSpace, statusId);
				
				this.DirectoryId = (DirectoryId)responseReader.ReadInt16();
				DirectoryPath = responseReader.ReadString();

				// Last field of the reply, an unsigned 64-bit little-endian value; it is only
				// reached after a Success status.
				var freeSpaceBytes = responseReader.ReadUInt64();

				return freeSpaceBytes;
			}
		}

		#endregion
	}
}
