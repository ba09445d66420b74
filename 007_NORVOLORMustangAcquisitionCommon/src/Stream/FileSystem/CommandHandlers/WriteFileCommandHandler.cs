namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Client command handler to support the write file behaviour.
    /// </summary>
    internal class WriteFileCommandHandler : CommandHandlerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteFileCommandHandler"/> class.
        /// </summary>
        /// <param name="stream">Stream containing the connection to the file system service</param>
        /// <param name="protocolVersion">Protocol version to support</param>
        public WriteFileCommandHandler(Stream stream, short protocolVersion)
            : base(stream, protocolVersion)
        {
        }

        /// <summary>
        /// Handles the file write communications with the file system service
        /// </summary>
        /// <param name="directoryId">Defines the directory that should contain the file being written</param>
        /// <param name="fileName">Relative (including name) path of the file in the directory being written</param>
        /// <param name="fileType">The file type.</param>
        /// <param name="overwriteExisting">
        /// If true, the write file command will overwrite an existing file. Else an exception will
        /// occur.
        /// </param>
        /// <param name="fileContents">Contents of the file.</param>
        public void WriteFile(DirectoryId directoryId, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents)
        {
            // A named directory needs no path, so an empty string is sent in its place.
            this.WriteFile(directoryId, string.Empty, fileName, fileType, overwriteExisting, fileContents);
        }

        /// <summary>
        /// Handles the file write communications with the file system service
        /// </summary>
        /// <param name="directoryPath">Defines the directory path that should contain the file being written</param>
        /// <param name="fileName">Relative (including name) path of the file in the directory being written</param>
        /// <param name="fileType">The file type.</param>
        /// <param name="overwriteExisting">
        /// If true, the write file command will overwrite an existing file. Else an exception will
        /// occur.
        /// </param>
        /// <param name="fileContents">Contents of the file.</param>
        public void WriteFile(string directoryPath, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents)
        {
            // Forcing Specific makes a blank directoryPath an ArgumentException in the private
            // overload.
            this.WriteFile(DirectoryId.Specific, directoryPath, fileName, fileType, overwriteExisting, fileContents);
        }

        /// <summary>
        /// Handles the file write communications with the file system service
        /// </summary>
        /// <param name="directoryId">Defines the directory that should contain the file being written</param>
        /// <param name="directoryPath">
        /// Full path to a directory (containing the file but not file name) to write to when the directoryId is set to
        /// Specific
        /// </param>
        /// <param name="fileName">Relative (including name) path of the file in the directory being written</param>
        /// <param name="fileType">The file type.</param>
        /// <param name="overwriteExisting">
        /// If true, the write file command will overwrite an existing file. Else an exception will
        /// occur.
        /// </param>
        /// <param name="fileContents">Contents of the file.</param>
        private void WriteFile(DirectoryId directoryId, string directoryPath, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents)
        {
            // Validation runs before anything is written, so bad arguments leave the connection
            // untouched.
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
                using (var binaryWriter = new BinaryWriter(memoryStream, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    binaryWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    binaryWriter.Write((int)FileSystemProtocol.CommandId.WriteFile);

                    // The wire order is: int16 directory id, path, file name, int16 file type,
                    // one-byte overwrite flag, int32 length, then the raw bytes. The service
                    // parses the fields positionally.
                    binaryWriter.Write((short)directoryId);
                    binaryWriter.Write(directoryPath);
                    binaryWriter.Write(fileName);
                    binaryWriter.Write((short)fileType);
                    binaryWriter.Write(overwriteExisting);
                    // The length prefix is the array length, so the service knows where the
                    // content ends. A null fileContents throws here, before anything is sent.
                    binaryWriter.Write(fileContents.Length);
                    binaryWriter.Write(fileContents);

                    binaryWriter.Flush();
                }

                // The whole request goes out in one write after it has been fully built in memory.
                memoryStream.WriteTo(this.stream);
                memoryStream.Flush();
            }

            // Read the response
            using (var binaryReader = new BinaryReader(this.stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
            {
                // Read identifier and ensure that we got the one we were expecting...
                var ackedId = binaryReader.ReadInt32();
                // A mismatched id means the reply belongs to some other exchange, so nothing
                // further is read from the stream.
                if (ackedId != (int)FileSystemProtocol.CommandId.WriteFile)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Write file command received unexpected response id ({0})", ackedId));
                }

                // The status response
                var statusId = binaryReader.ReadInt32();

                // If there is an issue creating the file system variable then fail now
                ThrowExceptionFromStatusId(FileSystemProtocol.CommandId.WriteFile, statusId);
            }
        }
    }
}
