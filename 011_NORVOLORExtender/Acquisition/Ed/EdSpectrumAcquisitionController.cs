using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// Acquires ED spectra from the instrument's enabled devices.
    /// </summary>
    internal sealed class EdSpectrumAcquisitionController : IEdSpectrumAcquisitionController
    {
        /// <summary>
        /// How often the devices' events are read.
        /// </summary>
        private const int ReadIntervalMilliseconds = 20;

        private readonly AcquisitionThread acquisition = new AcquisitionThread();

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdSpectrum>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdSpectrum>> ExperimentFinished;

        /// <inheritdoc />
        public IEdSpectrum StartAcquisition(IEdSpectrumSettings settings)
        {
            IEdSettings edSettings = settings.EdSettings;
            List<string> errors = EdHardware.Capabilities.Check(edSettings);
            if (edSettings.AcquisitionTime <= TimeSpan.Zero)
            {
                errors.Add("The acquisition time must be positive.");
            }

            if (errors.Count > 0)
            {
                throw new InvalidSettingsException(errors);
            }

            EdHardware.Claim();
            try
            {
                List<EdDetector> detectors = EdHardware.Configure(edSettings);
                var spectrum = new EdSpectrum(edSettings.NumberOfChannels, EdHardware.ZeroChannelValue(detectors[0], edSettings.EnergyRange));
                EdAcquireMode mode = edSettings.AcquisitionMode;
                double acquisitionTime = edSettings.AcquisitionTime.TotalSeconds;
                acquisition.Start("ED spectrum acquisition", stop => Run(spectrum, detectors, mode, acquisitionTime, stop));
                return spectrum;
            }
            catch
            {
                EdHardware.Release();
                throw;
            }
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        /// <inheritdoc />
        public bool IsEdHardwareReady(IEdSpectrumSettings settings)
        {
            List<EdDetector> detectors = EdHardware.Enabled(settings.EdSettings);
            return detectors.Count > 0 && detectors.All(d => d.IsHighVoltageOn);
        }

        private void Run(EdSpectrum spectrum, List<EdDetector> detectors, EdAcquireMode mode, double acquisitionTime, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdSpectrum>(spectrum));
                Stopwatch clock = Stopwatch.StartNew();
                double counted = 0;
                for (bool done = false; !done;)
                {
                    done = stop.WaitOne(ReadIntervalMilliseconds);
                    double step = clock.Elapsed.TotalSeconds - counted;
                    double remaining = mode == EdAcquireMode.LiveTime
                        ? (acquisitionTime - spectrum.LiveTimeSeconds) / detectors.Average(d => d.LiveFraction)
                        : acquisitionTime - spectrum.RealTimeSeconds;
                    if (step >= remaining)
                    {
                        step = remaining;
                        done = true;
                    }

                    counted += step;
                    double live;
                    List<short> events = EdHardware.Collect(detectors, step, out live);
                    spectrum.Add(events, step, live);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                EdHardware.Release();
            }

            ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdSpectrum>(spectrum, error));
        }
    }
}
