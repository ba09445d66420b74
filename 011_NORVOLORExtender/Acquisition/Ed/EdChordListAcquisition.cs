using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The settings of a chord list acquisition: each pixel is counted for the ED settings'
    /// acquisition time, its elements identified and quantified.
    /// </summary>
    public interface IEdChordListSettings
    {
        /// <summary>Gets the ED hardware settings.</summary>
        IEdSettings EdSettings { get; }

        /// <summary>Gets or sets the chord lists, acquired in order.</summary>
        IReadOnlyList<ChordList> ChordLists { get; set; }

        /// <summary>Gets the settings of each pixel's element identification.</summary>
        IAutoIdSettings AutoIdSettings { get; }

        /// <summary>Gets or sets a value indicating whether the devices correct pulse pile-up.</summary>
        bool EnablePulsePileupCorrection { get; set; }

        /// <summary>
        /// Checks the settings.
        /// </summary>
        /// <returns>What is wrong, if anything.</returns>
        ValidationResults Validate();
    }

    /// <summary>
    /// Acquires the pixels of chord lists, quantifying each pixel's spectrum as it is counted.
    /// </summary>
    public interface IEdChordListAcquisitionController
    {
        /// <summary>Raised before the acquisition starts.</summary>
        event EventHandler ExperimentStarting;

        /// <summary>Raised, on the acquisition's thread, when the scan begins.</summary>
        event EventHandler ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs> ExperimentFinished;

        /// <summary>Raised, on the acquisition's thread, with each pixel's quantification.</summary>
        event EventHandler<EventArgs<IPixelSEMQuantStatus>> PixelProcessed;

        /// <summary>Gets a value indicating whether an acquisition runs.</summary>
        bool IsAcquiring { get; }

        /// <summary>
        /// Tells whether every enabled device can count.
        /// </summary>
        /// <param name="settings">The settings naming the enabled devices.</param>
        /// <returns>true if the hardware is ready.</returns>
        bool IsEdHardwareReady(IEdChordListSettings settings);

        /// <summary>
        /// Starts the acquisition.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="InvalidSettingsException">The settings are not valid.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        void StartAcquisition(IEdChordListSettings settings);

        /// <summary>
        /// Stops the acquisition and waits for it to finish.
        /// </summary>
        void StopAcquisition();
    }

    /// <summary>
    /// The settings of a chord list acquisition: 100 ms per pixel at first.
    /// </summary>
    internal sealed class EdChordListSettings : IEdChordListSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings { AcquisitionTime = TimeSpan.FromMilliseconds(100), TimeMode = EdTimeMode.ClockTime };

        /// <inheritdoc />
        public IReadOnlyList<ChordList> ChordLists { get; set; } = new ChordList[0];

        /// <inheritdoc />
        public IAutoIdSettings AutoIdSettings { get; } = new AutoIdSettings();

        /// <inheritdoc />
        public bool EnablePulsePileupCorrection { get; set; }

        /// <inheritdoc />
        public ValidationResults Validate()
        {
            List<string> errors = EdHardware.Capabilities.Check(EdSettings);
            if (ChordLists == null || !ChordLists.Any(c => c.Any()))
            {
                errors.Add("There is no chord to acquire.");
            }

            if (EdSettings.AcquisitionTime <= TimeSpan.Zero)
            {
                errors.Add("The pixel dwell must be positive.");
            }

            return new ValidationResults(errors);
        }
    }

    /// <summary>
    /// Acquires chord lists with the instrument's enabled devices.
    /// </summary>
    internal sealed class EdChordListAcquisitionController : IEdChordListAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private readonly IEdSpectrumProcessing processing = new EdSpectrumProcessing();
        private volatile bool isAcquiring;

        /// <inheritdoc />
        public event EventHandler ExperimentStarting;

        /// <inheritdoc />
        public event EventHandler ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs> ExperimentFinished;

        /// <inheritdoc />
        public event EventHandler<EventArgs<IPixelSEMQuantStatus>> PixelProcessed;

        /// <inheritdoc />
        public bool IsAcquiring
        {
            get { return isAcquiring; }
        }

        /// <inheritdoc />
        public bool IsEdHardwareReady(IEdChordListSettings settings)
        {
            List<EdDetector> detectors = EdHardware.Enabled(settings.EdSettings);
            return detectors.Count > 0 && detectors.All(d => d.IsHighVoltageOn);
        }

        /// <inheritdoc />
        public void StartAcquisition(IEdChordListSettings settings)
        {
            ValidationResults validation = settings.Validate();
            if (!validation.IsValid)
            {
                throw new InvalidSettingsException(validation.ValidationErrors);
            }

            ExperimentStarting?.Invoke(this, EventArgs.Empty);
            Dictionary<EdDeviceSegment, EdDetector> segments = PixelScan.Claim(settings.EdSettings);
            var edSettings = new EdSettings();
            edSettings.CopyFrom(settings.EdSettings);
            var chordLists = settings.ChordLists.ToList();
            double dwell = PixelScan.Dwell(edSettings, segments.Values);
            isAcquiring = true;
            acquisition.Start("ED chord list acquisition", stop => Run(edSettings, settings.AutoIdSettings, chordLists, segments, dwell, stop));
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        private void Run(IEdSettings edSettings, IAutoIdSettings autoIdSettings, List<ChordList> chordLists, Dictionary<EdDeviceSegment, EdDetector> segments, double dwell, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, EventArgs.Empty);
                var quantSettings = new SEMQuantSettings();
                for (int id = 0; id < chordLists.Count; id++)
                {
                    foreach (Chord chord in chordLists[id])
                    {
                        for (int x = chord.X; x < chord.X + chord.Length; x++)
                        {
                            var pixel = new Chord(x, chord.Y, 1);
                            EdSpectrum spectrum = EdHardware.CreateSpectrum(edSettings, segments.Values.ToList());
                            spectrum.IsAcquiring = true;
                            var map = new EdMap(new ChordListRegion(new ChordList(new[] { pixel }, chordLists[id].PixelSize)), edSettings.NumberOfChannels, segments.Keys, spectrum.ZeroChannelValue);
                            if (!PixelScan.Scan(pixel, (px, py) => PixelScan.Centre(px, py, chordLists[id].PixelSize), dwell, segments, map, spectrum, stop))
                            {
                                return;
                            }

                            PixelProcessed?.Invoke(this, new EventArgs<IPixelSEMQuantStatus>(Quantify(id, x, chord.Y, spectrum, autoIdSettings, quantSettings)));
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
                isAcquiring = false;
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs(error));
            }
        }

        private IPixelSEMQuantStatus Quantify(int id, int x, int y, EdSpectrum spectrum, IAutoIdSettings autoIdSettings, ISEMQuantSettings quantSettings)
        {
            ISEMQuantStatus status;
            try
            {
                processing.IdentifyElements(spectrum, autoIdSettings);
                status = processing.SEMQuantifySpectrum(spectrum, quantSettings);
            }
            catch (QuantificationException e)
            {
                status = new SEMQuantStatus(QuantAnalysisStatus.Failed, e.Message, new ISEMQuantResult[0]);
            }

            return new PixelSEMQuantStatus
            {
                ChordListId = id,
                PixelX = x,
                PixelY = y,
                TotalNumberOfCounts = spectrum.GetChannelData().Sum(c => (long)c),
                QuantStatus = status,
            };
        }
    }
}
