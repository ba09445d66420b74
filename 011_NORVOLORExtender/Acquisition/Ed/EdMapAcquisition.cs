using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The settings of an ED map: the ED settings' acquisition time is each pixel's dwell.
    /// </summary>
    public interface IEdMapSettings
    {
        /// <summary>Gets the ED hardware settings.</summary>
        IEdSettings EdSettings { get; }

        /// <summary>Gets what the ED hardware offers.</summary>
        IEdCapabilities EdCapabilities { get; }

        /// <summary>Gets the scan settings.</summary>
        IMapScanSettings ScanSettings { get; }

        /// <summary>Gets what the scan offers.</summary>
        IMapScanCapabilities ScanCapabilities { get; }

        /// <summary>
        /// Checks the settings against the hardware and scan.
        /// </summary>
        /// <returns>What is wrong, if anything.</returns>
        ValidationResults Validate();
    }

    /// <summary>
    /// Acquires ED maps, the beam stepping over the region's pixels frame after frame.
    /// </summary>
    public interface IEdMapAcquisitionController
    {
        /// <summary>Raised, on the acquisition's thread, when the scan begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>> ExperimentFinished;

        /// <summary>Gets a value indicating whether a map is being acquired.</summary>
        bool IsAcquiring { get; }

        /// <summary>
        /// Tells whether every enabled device can count.
        /// </summary>
        /// <param name="settings">The settings naming the enabled devices.</param>
        /// <returns>true if the hardware is ready.</returns>
        bool IsEdHardwareReady(IEdMapSettings settings);

        /// <summary>
        /// Starts acquiring a map.
        /// </summary>
        /// <param name="settings">The settings, checked.</param>
        /// <returns>The map data, filling line by line.</returns>
        /// <exception cref="InvalidSettingsException">The settings are not valid.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        IEdMapAcquisitionData StartAcquisition(IEdMapSettings settings);

        /// <summary>
        /// Stops the acquisition at once and waits for it to finish.
        /// </summary>
        void StopAcquisition();

        /// <summary>
        /// Stops the acquisition and waits for it to finish.
        /// </summary>
        /// <param name="mode">Whether the frame being scanned is finished first.</param>
        void StopAcquisition(ExperimentStopMode mode);

        /// <summary>
        /// Removes a map from those this controller keeps, releasing its data.
        /// </summary>
        /// <param name="map">The map.</param>
        void Delete(IEdMap map);
    }

    /// <summary>
    /// The settings of an ED map.
    /// </summary>
    internal sealed class EdMapSettings : IEdMapSettings, IMapScanSettings
    {
        private readonly ScanRegion region = new ScanRegion();

        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings { AcquisitionTime = TimeSpan.FromMilliseconds(1), TimeMode = EdTimeMode.ClockTime };

        /// <inheritdoc />
        public IEdCapabilities EdCapabilities
        {
            get { return EdHardware.Capabilities; }
        }

        /// <inheritdoc />
        public IMapScanSettings ScanSettings
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IMapScanCapabilities ScanCapabilities
        {
            get { return Acquisition.ScanCapabilities.Instance; }
        }

        /// <inheritdoc />
        public int FrameCount { get; set; } = 1;

        /// <inheritdoc />
        public IMapRegion AcquisitionRegion
        {
            get { return region; }
        }

        /// <summary>Gets the region's chords, or null.</summary>
        public IChordListRegion Region
        {
            get { return region.Region; }
        }

        /// <inheritdoc />
        public ValidationResults Validate()
        {
            return new ValidationResults(Check(EdSettings, Region, FrameCount, ScanCapabilities));
        }

        /// <summary>
        /// Lists what is wrong with a map's settings.
        /// </summary>
        public static List<string> Check(IEdSettings edSettings, IChordListRegion region, int frameCount, IMapScanCapabilities capabilities)
        {
            List<string> errors = EdHardware.Capabilities.Check(edSettings);
            if (region == null)
            {
                errors.Add("No acquisition region is set.");
            }
            else if (region.ChordList.PixelSize < capabilities.MinimumPixelSize || region.ChordList.PixelSize > capabilities.MaximumPixelSize)
            {
                errors.Add($"The pixel size {region.ChordList.PixelSize} is outside {capabilities.MinimumPixelSize} to {capabilities.MaximumPixelSize}.");
            }

            if (frameCount < capabilities.MinimumNumberOfFrames || frameCount > capabilities.MaximumNumberOfFrames)
            {
                errors.Add($"The frame count {frameCount} is outside {capabilities.MinimumNumberOfFrames} to {capabilities.MaximumNumberOfFrames}.");
            }

            if (edSettings.AcquisitionTime <= TimeSpan.Zero)
            {
                errors.Add("The pixel dwell must be positive.");
            }

            return errors;
        }
    }

    /// <summary>
    /// Acquires ED maps with the instrument's enabled devices.
    /// </summary>
    internal sealed class EdMapAcquisitionController : IEdMapAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private readonly List<IEdMap> maps = new List<IEdMap>();
        private readonly ManualResetEvent finishFrame = new ManualResetEvent(false);
        private volatile bool isAcquiring;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>> ExperimentFinished;

        /// <inheritdoc />
        public bool IsAcquiring
        {
            get { return isAcquiring; }
        }

        /// <inheritdoc />
        public bool IsEdHardwareReady(IEdMapSettings settings)
        {
            List<EdDetector> detectors = EdHardware.Enabled(settings.EdSettings);
            return detectors.Count > 0 && detectors.All(d => d.IsHighVoltageOn);
        }

        /// <inheritdoc />
        public IEdMapAcquisitionData StartAcquisition(IEdMapSettings settings)
        {
            ValidationResults validation = settings.Validate();
            if (!validation.IsValid)
            {
                throw new InvalidSettingsException(validation.ValidationErrors);
            }

            IChordListRegion region = ((EdMapSettings)settings).Region;
            int frameCount = settings.ScanSettings.FrameCount;
            Dictionary<EdDeviceSegment, EdDetector> segments = PixelScan.Claim(settings.EdSettings);
            EdSpectrum spectrum = EdHardware.CreateSpectrum(settings.EdSettings, segments.Values.ToList());
            var map = new EdMap(region, settings.EdSettings.NumberOfChannels, segments.Keys, spectrum.ZeroChannelValue);
            var data = new EdMapAcquisitionData(map, spectrum);
            double dwell = PixelScan.Dwell(settings.EdSettings, segments.Values);
            lock (maps)
            {
                maps.Add(map);
            }

            finishFrame.Reset();
            isAcquiring = true;
            spectrum.IsAcquiring = true;
            acquisition.Start("ED map acquisition", stop => Run(data, map, spectrum, segments, region.ChordList, frameCount, dwell, stop));
            return data;
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        /// <inheritdoc />
        public void StopAcquisition(ExperimentStopMode mode)
        {
            if (mode == ExperimentStopMode.FinishAndSave)
            {
                finishFrame.Set();
                while (isAcquiring)
                {
                    Thread.Sleep(10);
                }
            }
            else
            {
                acquisition.Stop();
            }
        }

        /// <inheritdoc />
        public void Delete(IEdMap map)
        {
            lock (maps)
            {
                maps.Remove(map);
            }

            map.Dispose();
        }

        private void Run(IEdMapAcquisitionData data, EdMap map, EdSpectrum spectrum, Dictionary<EdDeviceSegment, EdDetector> segments, ChordList chords, int frameCount, double dwell, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdMapAcquisitionData>(data));
                for (int frame = 0; frame < frameCount && !finishFrame.WaitOne(0); frame++)
                {
                    foreach (Chord chord in chords)
                    {
                        if (!PixelScan.Scan(chord, (x, y) => PixelScan.Centre(x, y, chords.PixelSize), dwell, segments, map, spectrum, stop))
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
                EdHardware.Release();
                spectrum.IsAcquiring = false;
                isAcquiring = false;
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdMapAcquisitionData>(data, error));
            }
        }
    }
}
