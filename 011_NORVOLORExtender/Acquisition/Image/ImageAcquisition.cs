using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Image;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Image
{
    /// <summary>
    /// The microscope's electron detectors an image can be taken with.
    /// </summary>
    public enum ImageInputSources
    {
        /// <summary>Secondary electrons: topography, bright at edges.</summary>
        SE,

        /// <summary>Backscattered electrons: bright where the mean atomic number is high.</summary>
        BSE
    }

    /// <summary>
    /// An image source the microscope offers.
    /// </summary>
    public interface IImageSource
    {
        /// <summary>Gets the source's detector.</summary>
        ImageInputSources InputSourceType { get; }
    }

    /// <summary>
    /// What the microscope's imaging offers.
    /// </summary>
    public interface IImageCapabilities
    {
        /// <summary>Gets a value indicating whether the microscope is connected.</summary>
        bool HasHardwareConnection { get; }

        /// <summary>Gets the shortest pixel dwell in µs.</summary>
        int MinimumImageDwellMicroseconds { get; }

        /// <summary>Gets the longest pixel dwell in µs.</summary>
        int MaximumImageDwellMicroseconds { get; }

        /// <summary>Gets the sources offered.</summary>
        IEnumerable<IImageSource> AllowedImageSources { get; }

        /// <summary>Gets the detectors offered.</summary>
        IEnumerable<ImageInputSources> AllowedInputSources { get; }
    }

    /// <summary>
    /// The detector settings of an image.
    /// </summary>
    public interface IImageSettings
    {
        /// <summary>Gets or sets each pixel's dwell in µs.</summary>
        int DwellTimeMicroSeconds { get; set; }

        /// <summary>Gets whether each detector is read.</summary>
        IReadOnlyDictionary<ImageInputSources, bool> InputSources { get; }

        /// <summary>
        /// Reads a detector, or not: an image is taken for each one read.
        /// </summary>
        /// <param name="source">The detector.</param>
        /// <param name="enable">Whether it is read.</param>
        void EnableInputSource(ImageInputSources source, bool enable);
    }

    /// <summary>
    /// The scan settings of an image.
    /// </summary>
    public interface IImageScanSettings
    {
        /// <summary>Gets or sets the frames averaged.</summary>
        int FrameCount { get; set; }

        /// <summary>Gets the region scanned.</summary>
        IImageRegion AcquisitionRegion { get; }
    }

    /// <summary>
    /// The settings of an image acquisition.
    /// </summary>
    public interface IImageAcquisitionSettings
    {
        /// <summary>Gets the detector settings.</summary>
        IImageSettings ImageSettings { get; }

        /// <summary>Gets what the imaging offers.</summary>
        IImageCapabilities ImageCapabilities { get; }

        /// <summary>Gets the scan settings.</summary>
        IImageScanSettings ScanSettings { get; }

        /// <summary>Gets what the scan offers.</summary>
        IImageScanCapabilities ScanCapabilities { get; }
    }

    /// <summary>
    /// Acquires electron images: the beam scans the region and each enabled detector is read at
    /// each pixel, the frames averaged.
    /// </summary>
    public interface IImageAcquisitionController
    {
        /// <summary>Raised, on the acquisition's thread, when the scan begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IElectronImage[]>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the scan has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IElectronImage[]>> ExperimentFinished;

        /// <summary>Gets a value indicating whether an image is being scanned.</summary>
        bool IsAcquiring { get; }

        /// <summary>
        /// Tells whether the microscope can scan with the settings' detectors.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>true if it can.</returns>
        bool IsImageHardwareReady(IImageAcquisitionSettings settings);

        /// <summary>
        /// Starts scanning.
        /// </summary>
        /// <param name="settings">The settings, checked.</param>
        /// <returns>One image per enabled detector, filling line by line.</returns>
        /// <exception cref="InvalidSettingsException">The settings are not valid.</exception>
        /// <exception cref="AcquisitionStartException">An image is being scanned.</exception>
        IElectronImage[] StartAcquisition(IImageAcquisitionSettings settings);

        /// <summary>
        /// Stops scanning and waits for the scan to end.
        /// </summary>
        void StopAcquisition();
    }

    /// <summary>
    /// The settings of an image acquisition with the microscope: secondary electrons, 40 µs per
    /// pixel, one frame at first.
    /// </summary>
    internal sealed class ImageAcquisitionSettings : IImageAcquisitionSettings, IImageSettings, IImageCapabilities, IImageScanSettings
    {
        private readonly Dictionary<ImageInputSources, bool> inputSources = new Dictionary<ImageInputSources, bool>
        {
            { ImageInputSources.SE, true },
            { ImageInputSources.BSE, false },
        };

        private readonly ScanRegion region = new ScanRegion();

        /// <inheritdoc />
        public IImageSettings ImageSettings
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IImageCapabilities ImageCapabilities
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IImageScanSettings ScanSettings
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IImageScanCapabilities ScanCapabilities
        {
            get { return Acquisition.ScanCapabilities.Instance; }
        }

        /// <inheritdoc />
        public bool HasHardwareConnection
        {
            get { return Hardware.Microscope != null; }
        }

        /// <inheritdoc />
        public int MinimumImageDwellMicroseconds
        {
            get { return 1; }
        }

        /// <inheritdoc />
        public int MaximumImageDwellMicroseconds
        {
            get { return 100000; }
        }

        /// <inheritdoc />
        public IEnumerable<IImageSource> AllowedImageSources
        {
            get { return AllowedInputSources.Select(s => (IImageSource)new ImageSource(s)).ToList(); }
        }

        /// <inheritdoc />
        public IEnumerable<ImageInputSources> AllowedInputSources
        {
            get { return inputSources.Keys.ToList(); }
        }

        /// <inheritdoc />
        public int DwellTimeMicroSeconds { get; set; } = 40;

        /// <inheritdoc />
        public IReadOnlyDictionary<ImageInputSources, bool> InputSources
        {
            get { return inputSources; }
        }

        /// <inheritdoc />
        public int FrameCount { get; set; } = 1;

        /// <inheritdoc />
        public IImageRegion AcquisitionRegion
        {
            get { return region; }
        }

        /// <summary>Gets the region's chords, or null.</summary>
        public IChordListRegion Region
        {
            get { return region.Region; }
        }

        /// <inheritdoc />
        public void EnableInputSource(ImageInputSources source, bool enable)
        {
            if (!inputSources.ContainsKey(source))
            {
                throw new ArgumentOutOfRangeException(nameof(source), source, "The microscope has no such detector.");
            }

            inputSources[source] = enable;
        }

        /// <summary>
        /// Lists what is wrong with the settings.
        /// </summary>
        public List<string> Check()
        {
            var errors = new List<string>();
            if (DwellTimeMicroSeconds < MinimumImageDwellMicroseconds || DwellTimeMicroSeconds > MaximumImageDwellMicroseconds)
            {
                errors.Add($"The dwell {DwellTimeMicroSeconds} µs is outside {MinimumImageDwellMicroseconds} to {MaximumImageDwellMicroseconds} µs.");
            }

            if (!inputSources.Values.Any(v => v))
            {
                errors.Add("No detector is enabled.");
            }

            if (FrameCount < 1)
            {
                errors.Add("At least one frame must be scanned.");
            }

            if (Region == null)
            {
                errors.Add("No acquisition region is set.");
            }
            else if (Region.ChordList.PixelSize < ScanCapabilities.MinimumPixelSize || Region.ChordList.PixelSize > ScanCapabilities.MaximumPixelSize)
            {
                errors.Add($"The pixel size {Region.ChordList.PixelSize} is outside {ScanCapabilities.MinimumPixelSize} to {ScanCapabilities.MaximumPixelSize}.");
            }

            return errors;
        }

        private sealed class ImageSource : IImageSource
        {
            public ImageSource(ImageInputSources inputSourceType)
            {
                InputSourceType = inputSourceType;
            }

            public ImageInputSources InputSourceType { get; }
        }
    }

    /// <summary>
    /// Acquires electron images with the microscope.
    /// </summary>
    internal sealed class ImageAcquisitionController : IImageAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private int isAcquiring;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IElectronImage[]>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IElectronImage[]>> ExperimentFinished;

        /// <inheritdoc />
        public bool IsAcquiring
        {
            get { return Volatile.Read(ref isAcquiring) != 0; }
        }

        /// <inheritdoc />
        public bool IsImageHardwareReady(IImageAcquisitionSettings settings)
        {
            return settings.ImageCapabilities.HasHardwareConnection && settings.ImageSettings.InputSources.Any(p => p.Value);
        }

        /// <inheritdoc />
        public IElectronImage[] StartAcquisition(IImageAcquisitionSettings settings)
        {
            var imageSettings = (ImageAcquisitionSettings)settings;
            List<string> errors = imageSettings.Check();
            if (errors.Count > 0)
            {
                throw new InvalidSettingsException(errors);
            }

            if (Interlocked.CompareExchange(ref isAcquiring, 1, 0) != 0)
            {
                throw new AcquisitionStartException("An image is being scanned.");
            }

            ChordList chords = imageSettings.Region.ChordList;
            int x0 = chords.Min(c => c.X), y0 = chords.Min(c => c.Y);
            int width = chords.Max(c => c.Length), height = chords.Count();
            var sources = imageSettings.InputSources.Where(p => p.Value).Select(p => p.Key).ToList();
            var images = sources.Select(s => new ElectronImage(width, height, chords.PixelSize, new double[width * height])).ToArray();
            var dwell = TimeSpan.FromTicks(imageSettings.DwellTimeMicroSeconds * 10L);
            int frames = imageSettings.FrameCount;
            acquisition.Start("Image acquisition", stop => Run(images, sources, chords, x0, y0, dwell, frames, stop));
            return images.Cast<IElectronImage>().ToArray();
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        private void Run(ElectronImage[] images, List<ImageInputSources> sources, ChordList chords, int x0, int y0, TimeSpan dwell, int frames, WaitHandle stop)
        {
            Exception error = null;
            IElectronImage[] result = images.Cast<IElectronImage>().ToArray();
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IElectronImage[]>(result));
                Microscope microscope = Hardware.Microscope;
                for (int frame = 0; frame < frames; frame++)
                {
                    foreach (Chord chord in chords)
                    {
                        for (int x = chord.X; x < chord.X + chord.Length; x++)
                        {
                            for (int i = 0; i < images.Length; i++)
                            {
                                var signal = sources[i] == ImageInputSources.BSE ? ElectronSignal.Backscattered : ElectronSignal.SecondaryElectrons;
                                double value = microscope.ReadSignal(signal, (x + 0.5) * chords.PixelSize, (chord.Y + 0.5) * chords.PixelSize, dwell);
                                var point = new System.Drawing.Point(x - x0, chord.Y - y0);
                                images[i].SetData(point.X, point.Y, ((images[i].GetData(point) * frame) + value) / (frame + 1));
                            }
                        }

                        if (stop.WaitOne(TimeSpan.FromTicks(dwell.Ticks * chord.Length)))
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                Volatile.Write(ref isAcquiring, 0);
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IElectronImage[]>(result, error));
            }
        }
    }
}
