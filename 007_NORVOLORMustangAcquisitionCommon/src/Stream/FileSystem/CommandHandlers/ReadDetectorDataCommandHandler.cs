using System;
using System.IO;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    /// <summary>
    /// Defines the semantics of reading detector data from the detectors file system.
    /// </summary>
    internal class ReadDetectorDataCommandHandler : CommandHandlerBase
    {
        public ReadDetectorDataCommandHandler(System.IO.Stream stream, short protocolVersion, CancellationToken cancellationToken)
            : base(stream, protocolVersion, cancellationToken)
        {
        }

        public uint DataLength { get; private set; }

        /// <summary>
        /// Reads the specified amount of detector data from the device.
        /// </summary>
        /// <param name="startOffset">The start offset within the detector data storage.</param>
        /// <param name="lengthBytes">The amount of detector data to read, in bytes.</param>
        /// <returns>
        /// A <see cref="byte"/>[] containing the requested detector data.
        /// </returns>
        public byte[] ReadDetectorData(uint startOffset, uint lengthBytes)
        {
            // A zero length is rejected before anything is sent to the device.
            if (lengthBytes == 0)
            {
                throw new ArgumentException("The data length cannot be zero", nameof(lengthBytes));
            }

            StartOffset = startOffset;
            DataLength = lengthBytes;

            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    writer.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
                    writer.Write((int)FileSystemProtocol.CommandId.ReadDetectorData);
                    writer.Write(startOffset);
                    writer.Write(lengthBytes);
                    writer.Flush();
                }

                ms.WriteTo(this.Stream);
                ms.Flush();
            }

            CheckResponseHeader(FileSystemProtocol.CommandId.ReadDetectorData);
            
            using (var reader = new BinaryReader(this.Stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
            {
                // The cast turns lengths above int.MaxValue negative, which makes ReadBytes throw;
                // ReadBytes can return fewer bytes if the stream ends early.
                return reader.ReadBytes((int)this.DataLength);
            }
        }

        public uint StartOffset { get; private set; }
    }
}
