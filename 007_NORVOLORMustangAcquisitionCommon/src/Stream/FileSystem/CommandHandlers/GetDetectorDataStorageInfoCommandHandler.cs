using System.IO;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    /// <summary>
    /// Defines the semantics of retrieving detector data storage capabilities of the device.
    /// </summary>
    internal class GetDetectorDataStorageInfoCommandHandler: CommandHandlerBase
    {
        public GetDetectorDataStorageInfoCommandHandler(System.IO.Stream stream, short protocolVersion, CancellationToken cancellationToken)
            :base(stream, protocolVersion, cancellationToken)
        {
        }

        /// <summary>
        /// Retrieves the size and status of detector data storage on the device.
        /// </summary>
        /// <returns>The size and status of the detector data storage.</returns>
        public DetectorDataStorageInfo GetDetectorDataStorageInfo()
        {
            using (var ms = new MemoryStream())
            {
                // The writer is left open on the memory stream so ms can still be copied out after
                // the writer is disposed.
                using (var writer = new BinaryWriter(ms, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    writer.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    writer.Write((int)FileSystemProtocol.CommandId.GetDetectorDataStorageInfo);
                    writer.Flush();
                }

                // The request is built in memory first so it reaches the device stream in a single
                // write.
                ms.WriteTo(this.Stream);
                ms.Flush();
            }

            // The response header must be checked before the payload is read; the payload follows
            // it directly on the same stream.
            CheckResponseHeader(FileSystemProtocol.CommandId.GetDetectorDataStorageInfo);

            using (var reader = new BinaryReader(this.Stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
            {
                // Read order must match the device's reply: one boolean, then a 32-bit capacity.
                var uploadSupported = reader.ReadBoolean();
                var capacityBytes = reader.ReadUInt32();

                return new DetectorDataStorageInfo(uploadSupported, capacityBytes);
            }
        }
    }
}
