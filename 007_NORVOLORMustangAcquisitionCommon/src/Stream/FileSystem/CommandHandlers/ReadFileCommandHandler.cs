namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Client command handler to support the read file behaviour.
    /// </summary>
    internal class ReadFileCommandHandler : CommandHandlerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadFileCommandHandler"/> class.
        /// </summary>
        /// <param name="stream">Stream containing the connection to the file system service</param>
        /// <param name="protocolVersion">Protocol version to support</param>
        public ReadFileCommandHandler(Stream stream, short protocolVersion)
            : base(stream, protocolVersion)
        {
        }

        /// <summary>
        /// Gets the directory that the file was read from after the ReadFile command succeeds
        /// </summary>
        public DirectoryId DirectoryId { get; private set; }

        /// <summary>
        /// Gets the directory path that the file was read from after the ReadFile command succeeds
        /// </summary>
        /// <remarks>
        /// This is useful when the DirectoryId is set to Temporary/Volatile/External as the DirectoryPath will represent
        /// the fully resolved path to the directory
        /// </remarks>
        /// <value>
        /// The directory path.
        /// </value>
        public string DirectoryPath { get; private set; }

        /// <summary>
        /// Gets the file name that was passed into the ReadFile command.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Handles the file read communications with the file system service
        /// Returns byte[] (the read file contents) as an out parameter
        /// </summary>
        /// <param name="directoryId">Identifier that defines the directory to write to</param>
        /// <param name="fileName">Relative path to the file (including the file name) in the directory to write to</param>
        /// <param name="fileType">
        /// Identifies whether the file being read is a binary or text file. This determines how the returned content is
        /// handled.
        /// </param>
        /// <returns>byte[] that contains the read file contents</returns>
        public byte[] ReadFile(DirectoryId directoryId, string fileName, FileType fileType)
        {
            // Passes an empty directory path, which the service receives as a zero-length string,
            // because a named DirectoryId needs no path.
            return this.ReadFile(directoryId, string.Empty, fileName, fileType);
        }

        /// <summary>
        /// Handles the file read communications with the file system service
        /// Returns byte[] (the read file contents) as an out parameter
        /// </summary>
        /// <param name="directoryPath">The path to the directory to read from</param>
        /// <param name="fileName">Relative path to the file (including the file name) in the directory to read from</param>
        /// <param name="fileType">
        /// Identifies whether the file being read is a binary or text file. This determines how the returned content is
        /// handled.
        /// </param>
        /// <returns>byte[] that contains the read file contents</returns>
        public byte[] ReadFile(string directoryPath, string fileName, FileType fileType)
        {
            // Forcing DirectoryId.Specific means the private overload requires directoryPath to be
            // non-blank.
            return this.ReadFile(DirectoryId.Specific, directoryPath, fileName, fileType);
        }

        /// <summary>
        /// Handles the file read communications with the file system service
        /// </summary>
        /// <param name="directoryId">The identifier defines the directory to write to</param>
        /// <param name="directoryPath">
        /// The full path to a directory (contaiing the file) to read from when the directoryId is set to
        /// Specific
        /// </param>
        /// <param name="fileName">Relative path to the file (including the file name) in the directory to read from</param>
        /// <param name="fileType">
        /// Identifies whether the file being read is a binary or text file. This determines how the returned content is
        /// handled.
        /// </param>
        /// <returns>byte[] that contains the read file contents</returns>
        private byte[] ReadFile(DirectoryId directoryId, string directoryPath, string fileName, FileType fileType)
        {
            // Only Specific needs a path. The other ids send an empty string and the service
            // resolves the real location itself.
            if (directoryId == DirectoryId.Specific && string.IsNullOrWhiteSpace(directoryPath))
            {
                throw new ArgumentException("A directory path must be provided when directoryId is Specific", "directoryPath");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("A file name must be provided", "fileName");
            }

            // Write the request
            using (var memoryStream = new MemoryStream())
            {
                // The writer is opened with leaveOpen set to true, so disposing it leaves the
                // memory stream usable for the copy to the connection below.
                using (var binaryWriter = new BinaryWriter(memoryStream, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    // The field order here is the wire layout the service parses: sync byte, int32
                    // command id, int16 directory id, path, file name, int16 file type. Reordering
                    // or resizing any of these breaks the request.
                    binaryWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    binaryWriter.Write((int)FileSystemProtocol.CommandId.ReadFile);

                    binaryWriter.Write((short)directoryId);
                    // BinaryWriter writes each string with a 7-bit encoded length prefix in
                    // PROTOCOL_ENCODING. A null string throws here rather than sending an empty
                    // one.
                    binaryWriter.Write(directoryPath);
                    binaryWriter.Write(fileName);
                    binaryWriter.Write((short)fileType);

                    binaryWriter.Flush();
                }

                // The request is built in memory and then copied in a single write, so a partial
                // request is never interleaved on the connection.
                memoryStream.WriteTo(this.stream);
                memoryStream.Flush();
            }

            // Read the response
            using (var binaryReader = new BinaryReader(this.stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
            {
                // Read identifier and ensure that we got the one we were expecting...
                var ackedId = binaryReader.ReadInt32();
                if (ackedId != (int)FileSystemProtocol.CommandId.ReadFile)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Read file command received unexpected response id ({0})", ackedId));
                }

                // The status response
                var statusId = binaryReader.ReadInt32();

                // If there is an issue creating the file system variable then fail now
                ThrowExceptionFromStatusId(FileSystemProtocol.CommandId.ReadFile, statusId);

                // These fields are read only after a success status. On failure, the status check
                // throws first and these properties keep their values from any earlier call.
                this.DirectoryId = (DirectoryId)binaryReader.ReadInt16();
                this.DirectoryPath = binaryReader.ReadString();
                this.FileName = binaryReader.ReadString();

                // The service sends an int32 byte count before the content. ReadBytes returns
                // fewer bytes if the stream ends early, and a negative count throws.
                var fileByteSize = binaryReader.ReadInt32();
                return binaryReader.ReadBytes(fileByteSize);
            }
        }
    }
}
