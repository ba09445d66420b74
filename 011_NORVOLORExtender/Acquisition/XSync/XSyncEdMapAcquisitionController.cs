/*
 * Runs an ED map acquisition on a worker thread. StartAcquisition validates the settings, claims
 * the detector segments, builds the map and spectrum, sets the microscope's dwell and hands the
 * chords to Run. Run scans each chord of each frame and fills the map, updating counters that
 * GetDiagnostics reads from other threads. NotifyPauseResume holds Run back through the running
 * event, checked before each chord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// Acquires ED maps from the instrument's enabled devices, each a segment of the map, as the
    /// microscope scans the region's chords.
    /// </summary>
    internal sealed class XSyncEdMapAcquisitionController : IXSyncEdMapAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private readonly List<IEdMap> maps = new List<IEdMap>();
        /// <summary>
        /// Signalled means not paused; it starts signalled so the first acquisition never waits.
        /// </summary>
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private int frames;
        private int lines;
        private long pixels;
        /// <summary>
        /// Volatile because the worker thread clears it while GetDiagnostics reads it on another
        /// thread.
        /// </summary>
        private volatile bool isAcquiring;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartingEventArgs<IEdMapAcquisitionData>> ExperimentStarting;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>> ExperimentFinished;

        /// <inheritdoc />
        public event EventHandler<PauseScanEventArgs> PauseRequested;

        /// <inheritdoc />
        public event EventHandler<ResumeScanEventArgs> ResumeRequested;

        /// <inheritdoc />
        public event EventHandler<FrameCompletedEventArgs> FrameCompleted;

        /// <inheritdoc />
        public IEdMapAcquisitionData StartAcquisition(IXSyncEdMapSettings settings)
        {
            ValidationResults validation = settings.Validate();
            if (!validation.IsValid)
            {
                throw new InvalidSettingsException(validation.ValidationErrors);
            }

            IEdSettings edSettings = settings.EdSettings;
            IXSyncSettings scan = settings.XSyncSettings;
            // The cast requires the settings to be an XSyncEdMapSettings; Validate has already
            // rejected a null or chordless region.
            IChordListRegion region = ((XSyncEdMapSettings)settings).Region;
            // Maps each claimed device segment to its detector; the map gets the segments and the
            // spectrum gets the detectors.
            Dictionary<EdDeviceSegment, EdDetector> segments = PixelScan.Claim(edSettings);
            EdSpectrum spectrum = EdHardware.CreateSpectrum(edSettings, segments.Values.ToList());
            var map = new EdMap(region, edSettings.NumberOfChannels, segments.Keys, spectrum.ZeroChannelValue);
            var data = new EdMapAcquisitionData(map, spectrum);
            lock (maps)
            {
                maps.Add(map);
            }

            Microscope microscope = Hardware.Microscope;
            int linesPerRow = 1;
            if (scan.SynchronizationMode == XSyncMode.Master)
            {
                // TimeSpan ticks are 100 ns, so µs times 10 gives ticks: 1000 µs gives 10000
                // ticks, or 1 ms. Fractions of a tick are truncated, so 0.05 µs gives zero.
                // GateAndBeam and PixelSync leave the microscope's dwell as it was.
                microscope.PixelDwellTime = TimeSpan.FromTicks((long)(scan.SyncSettings.DwellTimeMicroSeconds * 10));
            }
            else if (scan.SynchronizationMode == XSyncMode.LineSync)
            {
                microscope.PixelDwellTime = TimeSpan.FromTicks((long)(scan.LineSync.DwellTimeMicroSeconds * 10));
                // Each map line sums this many scan lines, and Run scales both the line length and
                // the dwell by it.
                linesPerRow = scan.LineSync.BinFactorY;
            }

            // Clears any pause left from an earlier acquisition, which would otherwise block Run
            // at its first chord.
            running.Set();
            frames = lines = 0;
            pixels = 0;
            // Set before the thread starts so GetDiagnostics never reports Idle for a started
            // acquisition.
            isAcquiring = true;
            spectrum.IsAcquiring = settings.AcquireSpectrum;
            ExperimentStarting?.Invoke(this, new AcquisitionStartingEventArgs<IEdMapAcquisitionData>(data));
            // A null spectrum tells Run not to add counts to the sum spectrum.
            acquisition.Start("XSync ED map acquisition", stop => Run(data, map, settings.AcquireSpectrum ? spectrum : null, segments, region.ChordList, scan.FrameCount, linesPerRow, stop));
            return data;
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        /// <inheritdoc />
        public void Delete(IEdMap map)
        {
            lock (maps)
            {
                maps.Remove(map);
            }

            // The map is disposed even if this controller did not hold it.
            map.Dispose();
        }

        /// <inheritdoc />
        public void NotifyPauseResume(bool isPaused)
        {
            if (isPaused)
            {
                // Run blocks at its next chord, not mid-line, until the event is set again.
                running.Reset();
                PauseRequested?.Invoke(this, new PauseScanEventArgs());
            }
            else
            {
                running.Set();
                ResumeRequested?.Invoke(this, new ResumeScanEventArgs());
            }
        }

        /// <inheritdoc />
        public IXSyncDiagnostics GetDiagnostics()
        {
            // WaitOne(0) tests the pause event without blocking.
            var state = !isAcquiring ? SynchronizationStates.Idle : running.WaitOne(0) ? SynchronizationStates.Synchronized : SynchronizationStates.Paused;
            // The counters are read one by one without a lock, so they can come from slightly
            // different moments.
            return new XSyncDiagnostics((uint)Volatile.Read(ref frames), (ushort)Volatile.Read(ref lines), (uint)Interlocked.Read(ref pixels), state);
        }

        private void Run(IEdMapAcquisitionData data, EdMap map, EdSpectrum spectrum, Dictionary<EdDeviceSegment, EdDetector> segments, ChordList chords, int frameCount, int linesPerRow, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdMapAcquisitionData>(data));
                Microscope microscope = Hardware.Microscope;
                for (int frame = 0; frame < frameCount; frame++)
                {
                    Volatile.Write(ref lines, 0);
                    foreach (Chord chord in chords)
                    {
                        // WaitAny returns the lowest signalled index, so stop is seen here only
                        // while paused. While running, the stop handle is passed to ScanLine
                        // instead, and its false return ends the run.
                        if (WaitHandle.WaitAny(new[] { running, stop }) == 1)
                        {
                            return;
                        }

                        // A binned map pixel spans linesPerRow scan lines: a 1 ms dwell with a bin
                        // of 4 gives 0.004 s per map pixel, and ScanLine is asked for chord.Length
                        // times 4 pixels.
                        double dwell = microscope.PixelDwellTime.TotalSeconds * linesPerRow;
                        if (!microscope.ScanLine(chord.Length * linesPerRow, stop))
                        {
                            return;
                        }

                        PixelScan.Scan(chord, (x, y) => PixelScan.Centre(x, y, chords.PixelSize), dwell, segments, map, spectrum, null);
                        Interlocked.Increment(ref lines);
                        // Counts map pixels, not scanned pixels, so binning does not multiply the
                        // count.
                        Interlocked.Add(ref pixels, chord.Length);
                    }

                    Interlocked.Increment(ref frames);
                    FrameCompleted?.Invoke(this, new FrameCompletedEventArgs(frame + 1));
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                // Each early return and any exception also pass through here, so the hardware is
                // released and ExperimentFinished always follows; error stays null after a stop.
                EdHardware.Release();
                if (spectrum != null)
                {
                    spectrum.IsAcquiring = false;
                }

                isAcquiring = false;
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdMapAcquisitionData>(data, error));
            }
        }
    }
}
