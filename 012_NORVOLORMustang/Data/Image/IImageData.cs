using System.Windows;

namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// The pixels of an image laid out in image units: pixel (i, j) covers
    /// Offset + (i, j) * PixelSize (square pixels).
    /// </summary>
    public interface IImageData : IImageDataSource
    {
        int ImageWidth { get; }

        int ImageHeight { get; }

        /// <summary>The image position of the top-left pixel's corner.</summary>
        Point Offset { get; }

        /// <summary>The width (and height) of one pixel in image units.</summary>
        double PixelSize { get; }
    }
}
