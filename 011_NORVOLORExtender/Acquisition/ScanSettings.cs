using System;
using System.Linq;
using System.Windows;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Region;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// How a stopped map or linescan acquisition ends.
    /// </summary>
    public enum ExperimentStopMode
    {
        /// <summary>The frame being scanned is finished, then the data are kept.</summary>
        FinishAndSave,

        /// <summary>The scan stops at once; the acquisition cannot be resumed.</summary>
        NoResumeWhenComplete
    }

    /// <summary>
    /// Where the beam is while a spectrum is acquired.
    /// </summary>
    public interface ISpectrumRegion
    {
        /// <summary>
        /// Leaves the beam where the microscope holds it.
        /// </summary>
        void CreateMicroscopeRegion();
    }

    /// <summary>
    /// The scan settings of a spectrum acquisition.
    /// </summary>
    public interface ISpectrumScanSettings
    {
        /// <summary>Gets the region the beam covers.</summary>
        ISpectrumRegion AcquisitionRegion { get; }
    }

    /// <summary>
    /// The region an image scans, in fractions of the field width.
    /// </summary>
    public interface IImageRegion
    {
        /// <summary>
        /// Makes the region the whole field.
        /// </summary>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        void CreateFullFieldRegion(double pixelSize);

        /// <summary>
        /// Makes the region a rectangle of the field.
        /// </summary>
        /// <param name="region">The rectangle, in fractions of the field width.</param>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        void CreateRectangleRegion(Rect region, double pixelSize);
    }

    /// <summary>
    /// The region an ED map scans, in fractions of the field width.
    /// </summary>
    public interface IMapRegion
    {
        /// <summary>
        /// Makes the region the whole field.
        /// </summary>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        void CreateFullFieldRegion(double pixelSize);

        /// <summary>
        /// Makes the region a rectangle of the field.
        /// </summary>
        /// <param name="region">The rectangle, in fractions of the field width.</param>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        void CreateRectangleRegion(Rect region, double pixelSize);
    }

    /// <summary>
    /// The pixel sizes an image scan offers.
    /// </summary>
    public interface IImageScanCapabilities
    {
        /// <summary>Gets the smallest pixel size, as a fraction of the field width.</summary>
        double MinimumPixelSize { get; }

        /// <summary>Gets the largest pixel size, as a fraction of the field width.</summary>
        double MaximumPixelSize { get; }
    }

    /// <summary>
    /// The pixel sizes and frame counts an ED map scan offers.
    /// </summary>
    public interface IMapScanCapabilities
    {
        /// <summary>Gets the smallest pixel size, as a fraction of the field width.</summary>
        double MinimumPixelSize { get; }

        /// <summary>Gets the largest pixel size, as a fraction of the field width.</summary>
        double MaximumPixelSize { get; }

        /// <summary>Gets the fewest frames.</summary>
        int MinimumNumberOfFrames { get; }

        /// <summary>Gets the most frames: a map of this many runs until stopped.</summary>
        int MaximumNumberOfFrames { get; }
    }

    /// <summary>
    /// The scan settings of an ED map.
    /// </summary>
    public interface IMapScanSettings
    {
        /// <summary>Gets or sets the number of frames.</summary>
        int FrameCount { get; set; }

        /// <summary>Gets the region scanned.</summary>
        IMapRegion AcquisitionRegion { get; }
    }

    /// <summary>
    /// The scan's capabilities: pixels from 1/4096 to 1/64 of the field width, 1 to 10000 frames.
    /// </summary>
    internal sealed class ScanCapabilities : IImageScanCapabilities, IMapScanCapabilities
    {
        public static ScanCapabilities Instance { get; } = new ScanCapabilities();

        /// <inheritdoc />
        public double MinimumPixelSize
        {
            get { return 1.0 / 4096; }
        }

        /// <inheritdoc />
        public double MaximumPixelSize
        {
            get { return 1.0 / 64; }
        }

        /// <inheritdoc />
        public int MinimumNumberOfFrames
        {
            get { return 1; }
        }

        /// <inheritdoc />
        public int MaximumNumberOfFrames
        {
            get { return 10000; }
        }
    }

    /// <summary>
    /// A region of the field made of whole pixels, each line a chord.
    /// </summary>
    internal sealed class ScanRegion : ISpectrumRegion, IImageRegion, IMapRegion
    {
        /// <summary>Gets the region's chords, or null until a region is made.</summary>
        public IChordListRegion Region { get; private set; }

        /// <summary>Gets the region's height in pixels.</summary>
        public int Height { get; private set; }

        /// <inheritdoc />
        public void CreateMicroscopeRegion()
        {
            Region = null;
        }

        /// <inheritdoc />
        public void CreateFullFieldRegion(double pixelSize)
        {
            CreateRectangleRegion(new Rect(0, 0, 1, 1), pixelSize);
        }

        /// <inheritdoc />
        public void CreateRectangleRegion(Rect region, double pixelSize)
        {
            Region = Create(region, pixelSize);
            Height = Region.ChordList.Count();
        }

        /// <summary>
        /// Makes the chords of a rectangle of the field: one per line of pixels.
        /// </summary>
        /// <exception cref="ArgumentException">The rectangle holds no pixel.</exception>
        public static IChordListRegion Create(Rect region, double pixelSize)
        {
            int x = (int)Math.Round(region.X / pixelSize);
            int y = (int)Math.Round(region.Y / pixelSize);
            int width = (int)Math.Round(region.Width / pixelSize);
            int height = (int)Math.Round(region.Height / pixelSize);
            if (pixelSize <= 0 || width < 1 || height < 1)
            {
                throw new ArgumentException("The region holds no pixel.");
            }

            return new ChordListRegion(new ChordList(Enumerable.Range(y, height).Select(line => new Chord(x, line, width)), pixelSize));
        }
    }

    /// <summary>
    /// The scan settings of a spectrum acquisition.
    /// </summary>
    internal sealed class SpectrumScanSettings : ISpectrumScanSettings
    {
        /// <inheritdoc />
        public ISpectrumRegion AcquisitionRegion { get; } = new ScanRegion();
    }
}
