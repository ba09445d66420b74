using System;
using System.Drawing;

namespace NORVOLOR.Extender.Data.Image
{
    /// <summary>
    /// An electron image, scanned or loaded.
    /// </summary>
    internal sealed class ElectronImage : IElectronImage
    {
        private readonly double[] pixels;

        public ElectronImage(int width, int height, double pixelSize, double[] pixels)
        {
            Width = width;
            Height = height;
            PixelSize = pixelSize;
            this.pixels = pixels;
        }

        /// <inheritdoc />
        public string Label { get; set; } = string.Empty;

        /// <inheritdoc />
        public int Width { get; }

        /// <inheritdoc />
        public int Height { get; }

        /// <summary>Gets the pixel size, as a fraction of the field width.</summary>
        public double PixelSize { get; }

        /// <inheritdoc />
        public double GetData(Point point)
        {
            if (point.X < 0 || point.Y < 0 || point.X >= Width || point.Y >= Height)
            {
                throw new ArgumentOutOfRangeException(nameof(point), point, "The pixel is outside the image.");
            }

            lock (pixels)
            {
                return pixels[(point.Y * Width) + point.X];
            }
        }

        /// <summary>
        /// Sets a pixel's value, as a scan reaches it.
        /// </summary>
        public void SetData(int x, int y, double value)
        {
            lock (pixels)
            {
                pixels[(y * Width) + x] = value;
            }
        }

        /// <inheritdoc />
        public byte[] Save()
        {
            return DataFormat.SaveImage(Label, Width, Height, PixelSize, (x, y) => GetData(new Point(x, y)));
        }
    }
}
