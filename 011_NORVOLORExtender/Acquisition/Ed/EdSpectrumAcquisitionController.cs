/*
 * Checks ED settings, makes or reuses a spectrum, claims the hardware and counts into the spectrum
 * on a background thread in 20 ms steps until the acquisition time is reached or a stop is
 * signalled. Start either runs an acquisition at once or, while one runs in multiple mode, puts it
 * in the queue. When counting ends, Count releases the hardware, raises ExperimentFinished and
 * then starts queued spectra in order.
 */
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
        /// <summary>
        /// Spectra waiting to run, each with its own settings copy; the lock on this queue also
        /// guards isRunning and isMultiple.
        /// </summary>
        private readonly Queue<Tuple<IEdSettings, EdSpectrum>> queue = new Queue<Tuple<IEdSettings, EdSpectrum>>();
        private bool isRunning;
        private bool isMultiple;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdSpectrum>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdSpectrum>> ExperimentFinished;

        /// <inheritdoc />
        public bool IsAcquiring
        {
            // A queued spectrum counts as acquiring, so this stays true in the gap between one
            // acquisition ending and the next starting.
            get { lock (queue) { return isRunning || queue.Count > 0; } }
        }

        /// <inheritdoc />
        public IEdSpectrum StartAcquisition(IEdSpectrumSettings settings)
        {
            // Check returns a copy, so later changes to the caller's settings do not reach a
            // running or queued acquisition.
            IEdSettings edSettings = Check(settings);
            EdSpectrum spectrum = EdHardware.CreateSpectrum(edSettings, EdHardware.Enabled(edSettings));
            Start(edSettings, spectrum);
            return spectrum;
        }

        /// <inheritdoc />
        public void ResumeAcquisition(IEdSpectrumSettings settings, IEdSpectrum spectrum)
        {
            IEdSettings edSettings = Check(settings);
            var resumed = spectrum as EdSpectrum;
            // Only an EdSpectrum can be resumed, and its channel count must equal the settings'
            // channel count.
            if (resumed == null || resumed.NumberOfChannels != edSettings.NumberOfChannels)
            {
                throw new ArgumentException("The spectrum is not one of this API with the settings' number of channels.", nameof(spectrum));
            }

            Start(edSettings, resumed);
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        /// <inheritdoc />
        public void BeginMultipleAcquisition()
        {
            lock (queue)
            {
                isMultiple = true;
            }
        }

        /// <inheritdoc />
        public void EndMultipleAcquisition()
        {
            lock (queue)
            {
                isMultiple = false;
            }
        }

        /// <inheritdoc />
        public bool IsEdHardwareReady(IEdSpectrumSettings settings)
        {
            List<EdDetector> detectors = EdHardware.Enabled(settings.EdSettings);
            return detectors.Count > 0 && detectors.All(d => d.IsHighVoltageOn);
        }

        private static IEdSettings Check(IEdSpectrumSettings settings)
        {
            IEdSettings edSettings = settings.EdSettings;
            // Capability errors and the time check are gathered first, so one exception reports
            // every problem.
            List<string> errors = EdHardware.Capabilities.Check(edSettings);
            if (edSettings.AcquisitionTime <= TimeSpan.Zero)
            {
                errors.Add("The acquisition time must be positive.");
            }

            if (errors.Count > 0)
            {
                throw new InvalidSettingsException(errors);
            }

            var copy = new EdSettings();
            copy.CopyFrom(edSettings);
            return copy;
        }

        private void Start(IEdSettings edSettings, EdSpectrum spectrum)
        {
            lock (queue)
            {
                // Queueing happens only while an acquisition runs in multiple mode; otherwise Run
                // is called directly and its exceptions reach the caller.
                if (isRunning && isMultiple)
                {
                    // A queued spectrum is marked as acquiring at once, before its counting
                    // starts.
                    spectrum.IsAcquiring = true;
                    queue.Enqueue(Tuple.Create(edSettings, spectrum));
                    return;
                }

                Run(edSettings, spectrum);
            }
        }

        /// <summary>
        /// Claims the hardware and counts into the spectrum on the acquisition thread.
        /// </summary>
        private void Run(IEdSettings edSettings, EdSpectrum spectrum)
        {
            // The claim is released in the catch if Configure or the thread start fails, so a
            // failed start does not leave the hardware claimed.
            EdHardware.Claim();
            try
            {
                List<EdDetector> detectors = EdHardware.Configure(edSettings);
                EdAcquireMode mode = edSettings.AcquisitionMode;
                double acquisitionTime = edSettings.AcquisitionTime.TotalSeconds;
                // isRunning is set only after Configure has succeeded.
                isRunning = true;
                spectrum.IsAcquiring = true;
                acquisition.Start("ED spectrum acquisition", stop => Count(spectrum, detectors, mode, acquisitionTime, stop));
            }
            catch
            {
                EdHardware.Release();
                throw;
            }
        }

        private void Count(EdSpectrum spectrum, List<EdDetector> detectors, EdAcquireMode mode, double acquisitionTime, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdSpectrum>(spectrum));
                Stopwatch clock = Stopwatch.StartNew();
                double counted = 0;
                for (bool done = false; !done;)
                {
                    // WaitOne returns true when stop is signalled, but this pass still collects
                    // the time elapsed since the last read before the loop exits.
                    done = stop.WaitOne(ReadIntervalMilliseconds);
                    double step = clock.Elapsed.TotalSeconds - counted;
                    // Live time mode turns the live time still needed into clock seconds: with 10
                    // s wanted, 8 s counted and a mean live fraction of 0.8, (10 − 8) / 0.8 = 2.5
                    // s remain.
                    double remaining = mode == EdAcquireMode.LiveTime
                        ? (acquisitionTime - spectrum.LiveTimeSeconds) / detectors.Average(d => d.LiveFraction)
                        : acquisitionTime - spectrum.RealTimeSeconds;
                    if (step >= remaining)
                    {
                        // The last step is clipped to what remains: 0.03 s elapsed against 0.01 s
                        // remaining gives a step of 0.01 s. A resumed spectrum already past its
                        // time gives a negative remainder, which becomes a zero step.
                        step = Math.Max(0, remaining);
                        done = true;
                    }

                    // counted sums the clock seconds already handed out, so each step is only the
                    // newly elapsed time.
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
                // The hardware is released before ExperimentFinished is raised. An exception from
                // counting travels in the event arguments and is not rethrown.
                EdHardware.Release();
                spectrum.IsAcquiring = false;
            }

            ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdSpectrum>(spectrum, error));
            lock (queue)
            {
                isRunning = false;
                // The loop ends once Run succeeds and sets isRunning. A spectrum whose start fails
                // is reported as finished with its error, and the next one is tried.
                while (queue.Count > 0 && !isRunning)
                {
                    var next = queue.Dequeue();
                    try
                    {
                        Run(next.Item1, next.Item2);
                    }
                    catch (AcquisitionStartException e)
                    {
                        next.Item2.IsAcquiring = false;
                        ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdSpectrum>(next.Item2, e));
                    }
                }
            }
        }
    }
}
