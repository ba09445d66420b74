using System;
using System.Drawing;

namespace NORVOLOR.Extender.Data.Image
{
    /// <summary>
    /// A filter applied to an ED map image's data.
    /// </summary>
    public enum ImageFilter
    {
        /// <summary>No filter.</summary>
        N_A,

        /// <summary>A Kuwahara filter: each pixel takes the mean of the least varying of the four 3 × 3 quadrants around it.</summary>
        Kfilter,

        /// <summary>A Gaussian smoothing of the filter size.</summary>
        Gaussian
    }

    /// <summary>
    /// The size of an image filter.
    /// </summary>
    public enum ImageFilterSize
    {
        /// <summary>The filter has no size.</summary>
        N_A,

        /// <summary>3 × 3 pixels.</summary>
        Size3x3,

        /// <summary>5 × 5 pixels.</summary>
        Size5x5
    }

    /// <summary>
    /// An image that can be shown and saved.
    /// </summary>
    public interface IImageCorrection
    {
        /// <summary>Gets the width in pixels.</summary>
        int Width { get; }

        /// <summary>Gets the height in pixels.</summary>
        int Height { get; }

        /// <summary>
        /// Saves the image in the image format that <see cref="DataFactory.LoadElectronImage"/> reads.
        /// </summary>
        /// <returns>The file's bytes.</returns>
        byte[] Save();
    }

    /// <summary>
    /// An electron image: one signal's value per pixel.
    /// </summary>
    public interface IElectronImage : IImageCorrection
    {
        /// <summary>Gets or sets the image's label.</summary>
        string Label { get; set; }

        /// <summary>
        /// Gets a pixel's value.
        /// </summary>
        /// <param name="point">The pixel (column, line).</param>
        /// <returns>The value.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The pixel is outside the image.</exception>
        double GetData(Point point);
    }

    /// <summary>
    /// An element's image from an ED map: counts per live second in each pixel.
    /// </summary>
    public interface IEdMapImage : IImageCorrection, IDisposable
    {
        /// <summary>Gets the image's label: the element and line.</summary>
        string Label { get; }

        /// <summary>Gets the number of map pixels along each side of an image pixel.</summary>
        int BinFactor { get; }

        /// <summary>
        /// Copies each pixel's counts per live second, filtered by the image filter.
        /// </summary>
        /// <param name="data">An array of at least Width × Height elements, filled line by line.</param>
        void GetData(float[] data);

        /// <summary>
        /// Sets the display range to the image's lowest and highest value.
        /// </summary>
        void AutoBrightness();

        /// <summary>
        /// Sets the filter <see cref="GetData"/> applies.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="size">Its size, for a Gaussian.</param>
        void SetImageFilter(ImageFilter filter, ImageFilterSize size);
    }
}
