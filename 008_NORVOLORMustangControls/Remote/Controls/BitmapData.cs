using System;
using System.IO;
using System.Windows;

namespace NORVOLOR.Remote.Controls
{
    /// <summary>
    /// The pixels of one rendering of a remote control (32 bits a pixel, premultiplied BGRA), as
    /// they are sent to the client.
    /// </summary>
    public sealed class BitmapData
    {
        private readonly byte[] pixels;

        /// <summary>Initializes an empty bitmap of the given size.</summary>
        public BitmapData(Guid controlId, int width, int height, int stride)
        {
            ControlId = controlId;
            SourceRect = new Int32Rect(0, 0, width, height);
            Stride = stride;
            pixels = new byte[stride * height];
        }

        /// <summary>Gets the id of the control rendered.</summary>
        public Guid ControlId { get; }

        /// <summary>Gets the rectangle of the control the pixels cover.</summary>
        public Int32Rect SourceRect { get; }

        /// <summary>Gets the number of bytes a row.</summary>
        public int Stride { get; }

        /// <summary>Gets the pixel buffer, to fill or read.</summary>
        public byte[] GetPixels()
        {
            return pixels;
        }

        /// <summary>
        /// Writes the bitmap to a stream: the control id (16 bytes), then width, height and stride
        /// (32-bit little-endian integers), then the pixels row by row.
        /// </summary>
        public void Write(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(ControlId.ToByteArray());
            writer.Write(SourceRect.Width);
            writer.Write(SourceRect.Height);
            writer.Write(Stride);
            writer.Write(pixels);
            writer.Flush();
        }
    }
}
