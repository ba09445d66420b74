namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Client command handler to support the read directory behaviour.
    /// </summary>
    internal class ReadDirectoryCommandHandler : CommandHandlerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadDirectoryCommandHandler"/> class.
        /// </summary>
        /// <param name="stream">Stream containing the connection to the file system service</param>
        /// <param name="protocolVersion">Protocol version to support</param>
        public ReadDirectoryCommandHandler(Stream stream, short protocolVersion)
            : base(stream, protocolVersion)
        {
        }

        /// <summary>
        /// Gets the directory that was read from after the ReadDirectory command succeeds
        /// </summary>
        public DirectoryId DirectoryId { get; private set; }

        /// <summary>
        /// Gets the directory path that was read from after the ReadDirectory command succeeds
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
        /// Handles the directory read communications with the file system service
        /// </summary>
        /// <param name="directoryId">The identifier defines the directory to read</param>
        /// <param name="fileType">Filter on the type of files that should by read</param>
        /// <param name="includeDirectories">Defines whether directory objects should also be included in the files/directory list</param>
        /// <returns>Directory information</returns>
        public IEnumerable<DirectoryEntryDescriptor> ReadDirectory(DirectoryId directoryId, FileType fileType, bool includeDirectories)
        {
            // A named directory is sent with an empty path, and the service resolves it.
            return this.ReadDirectory(directoryId, string.Empty, fileType, includeDirectories);
        }

        /// <summary>
        /// Handles the directory read communications with the file system service
        /// </summary>
        /// <param name="directoryPath">Defines the directory to read</param>
        /// <param name="fileType">Filter on the type of files that should by read</param>
        /// <param name="includeDirectories">Defines whether directory objects should also be included in the files/directory list</param>
        /// <returns>Directory information</returns>
        public IEnumerable<DirectoryEntryDescriptor> ReadDirectory(string directoryPath, FileType fileType, bool includeDirectories)
        {
            // The Specific overload requires a non-blank path.
            return this.ReadDirectory(DirectoryId.Specific, directoryPath, fileType, includeDirectories);
        }

        /// <summary>
        /// Handles the directory read communications with the file system service
        /// </summary>
        /// <param name="directoryId">The identifier defines the directory to read</param>
        /// <param name="directoryPath">The full path to the directory to when the directoryId is set to Specific</param>
        /// <param name="fileType">Filter on the type of files that should by read</param>
        /// <param name="includeDirectories">Defines whether directory objects should also be included in the files/directory list</param>
        /// <returns>Directory information</returns>
        private IEnumerable<DirectoryEntryDescriptor> ReadDirectory(DirectoryId directoryId, string directoryPath, FileType fileType, bool includeDirectories)
        {
            // File name is not checked here, because a directory read names only the directory.
            if (directoryId == DirectoryId.Specific && string.IsNullOrWhiteSpace(directoryPath))
            {
                throw new ArgumentException("A directory path must be provided when directoryId is Specific", "directoryPath");
            }

            // Write the request
            using (var memoryStream = new MemoryStream())
            {
                using (var binaryWriter = new BinaryWriter(memoryStream, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    binaryWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    binaryWriter.Write((int)FileSystemProtocol.CommandId.ReadDirectory);

                    // The wire order is: int16 directory id, path, int16 file type filter, and a
                    // one-byte flag to include directories.
                    binaryWriter.Write((short)directoryId);
                    binaryWriter.Write(directoryPath);
                    binaryWriter.Write((short)fileType);
                    binaryWriter.Write(includeDirectories);

                    binaryWriter.Flush();
                }

                memoryStream.WriteTo(this.stream);
                memoryStream.Flush();
            }

            // Read the response
            using (var binaryReader = new BinaryReader(this.stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
            {
                // Read identifier and ensure that we got the one we were expecting...
                var ackedId = binaryReader.ReadInt32();
                if (ackedId != (int)FileSystemProtocol.CommandId.ReadDirectory)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Read directory command received unexpected response id ({0})", ackedId));
                }

                // The status response
                var statusId = binaryReader.ReadInt32();

                // If there is an issue creating the file system variable then fail now
                ThrowExceptionFromStatusId(FileSystemProtocol.CommandId.ReadDirectory, statusId);

                // The service echoes back the resolved directory id and path ahead of the entry
                // list.
                this.DirectoryId = (DirectoryId)binaryReader.ReadInt16();
                this.DirectoryPath = binaryReader.ReadString();

                // An entry count of zero, or a negative one, yields an empty collection.
                var numberOfEntries = binaryReader.ReadInt32();

                var entries = new Collection<DirectoryEntryDescriptor>();
                for (var i = 0; i < numberOfEntries; i++)
                {
                    // Each entry is an int16 type followed by a name. Only File entries carry a
                    // trailing uint64 size.
                    var directoryEntryType = (DirectoryEntryType)binaryReader.ReadInt16();
                    var directoryName = binaryReader.ReadString();

                    // The size must be read only for files. Reading it for other types would shift
                    // every later field out of step.
                    switch (directoryEntryType)
                    {
                        case DirectoryEntryType.File:
                            var fileSize = binaryReader.ReadUInt64();
                            entries.Add(new DirectoryEntryDescriptor(directoryName, fileSize));
                            break;
                        default:
                            // Any type other than File, including values outside the enum, is
                            // stored without a size.
                            entries.Add(new DirectoryEntryDescriptor(directoryEntryType, directoryName));
                            break;
                    }
                }

                // The collection is fully built before returning, so the stream is not read lazily
                // after the reader is disposed.
                return entries;
            }
        }
    }
}
