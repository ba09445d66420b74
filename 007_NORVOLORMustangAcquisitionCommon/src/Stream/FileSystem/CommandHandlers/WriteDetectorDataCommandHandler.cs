using System;
using System.IO;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    /// <summary>
    /// Defines the semantics of writing detector data to the detectors file system.
    /// </summary>
    internal class WriteDetectorDataCommandHandler : CommandHandlerBase
    {
        public WriteDetectorDataCommandHandler(System.IO.Stream stream, short protocolVersion, CancellationToken cancellationToken)
            : base(stream, protocolVersion, cancellationToken)
        {
        }

        /// <summary>
        /// Writes the specified detector data to the configured storage location.
        /// </summary>
        /// <param name="startOffset">The start offset within the detector data storage.</param>
        /// <param name="data">The detector data to write.</param>
        public void WriteDetectorData(uint startOffset, byte[] data)
        {
            // Null is rejected before anything is sent; an empty array is still sent with length
            // 0.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    writer.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    writer.Write((int)FileSystemProtocol.CommandId.WriteDetectorData);
                    writer.Write(startOffset);
                    // The length is sent before the payload so the device knows how many bytes
                    // follow.
                    writer.Write((uint)data.Length);
                    writer.Write(data);
                    writer.Flush();
                }

                ms.WriteTo(this.Stream);
                ms.Flush();
            }

            // No payload follows the write reply; only the response header is validated.
            CheckResponseHeader(FileSystemProtocol.CommandId.WriteDetectorData);
        }
    }
}
