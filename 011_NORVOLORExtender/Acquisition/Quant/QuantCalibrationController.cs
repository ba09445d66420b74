/*
 * Runs one calibration at a time. StartCalibration validates the settings, claims and configures
 * the ED hardware, builds an empty spectrum and the main K line's window, then hands Run to the
 * AcquisitionThread. Run calls Acquire, which reads events until the spectrum holds its target
 * counts or the stop handle is set, then releases the hardware and raises the acquisition-finished
 * event, whose handlers may cancel. Unless acquisition was stopped, failed or was cancelled,
 * MeasureBeam stores a new counts-per-live-second rate in BeamMeasurements, or CalibrateEnergy
 * rescales each detector's energy scale. The peakInsignificant field carries Acquire's early peak
 * check into CalibrateEnergy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Quant
{
    /// <summary>
    /// The beam measurement kept last: what unnormalised quantification scales by.
    /// </summary>
    internal static class BeamMeasurements
    {
        /// <summary>
        /// Read and written only through Volatile, so a rate stored by one thread is read fresh by
        /// another without taking a lock.
        /// </summary>
        private static double referenceRate;

        /// <summary>
        /// Gets or sets the counts per live second of the calibration line; 0 before any measurement.
        /// </summary>
        public static double ReferenceRate
        {
            get { return Volatile.Read(ref referenceRate); }
            set { Volatile.Write(ref referenceRate, value); }
        }
    }

    /// <summary>
    /// Acquires a spectrum on the calibration element to its counts and then measures the beam
    /// (the counts per live second of the element's K series, fitted as quantification fits
    /// them) or calibrates the energy scale (the main line's measured centre against its energy).
    /// </summary>
    internal sealed class QuantCalibrationController : IQuantCalibrationController
    {
        /// <summary>A beam measurement within this fraction of the last one is inside tolerance.</summary>
        private const double Tolerance = 0.01;

        /// <summary>
        /// Acquire waits up to this long on the stop handle before each read, so it sets both the
        /// pause between hardware reads and how soon a stop is noticed.
        /// </summary>
        private const int ReadIntervalMilliseconds = 20;

        /// <summary>
        /// StopCalibration calls its Stop; Acquire returns false once the handle passed to Run is
        /// set.
        /// </summary>
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        /// <summary>
        /// Turned false only once StartCalibration has set up a run, and back to true only at the
        /// very end of Run.
        /// </summary>
        private bool isIdle = true;
        /// <summary>
        /// Written by Acquire directly rather than through Set, so Acquire raises the
        /// PercentageComplete change itself; estimatedTimeToCompletion, written beside it, gets no
        /// change notification of its own.
        /// </summary>
        private double percentageComplete;
        private TimeSpan estimatedTimeToCompletion;
        private IEnergyRange currentEnergyWindow;
        private IEdSpectrum currentCalibrationSpectrum;
        /// <summary>
        /// Every run that reaches its target counts passes Acquire's one-time check, so
        /// CalibrateEnergy always reads this run's verdict.
        /// </summary>
        private bool peakInsignificant;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public event EventHandler BeamMeasurementAcquisitionStarted;

        /// <inheritdoc />
        public event EventHandler<CalibrationAcquisitionFinishedEventArgs> BeamMeasurementAcquisitionFinished;

        /// <inheritdoc />
        public event EventHandler<BeamMeasurementResultEventArgs> BeamMeasurementResult;

        /// <inheritdoc />
        public event EventHandler<CalibrationFinishedEventArgs> BeamMeasurementFinished;

        /// <inheritdoc />
        public event EventHandler<CalibrationPeakInsignificantEventArgs> CalibrationPeakInsignificant;

        /// <inheritdoc />
        public event EventHandler EnergyCalibrationAcquisitionStarted;

        /// <inheritdoc />
        public event EventHandler<CalibrationAcquisitionFinishedEventArgs> EnergyCalibrationAcquisitionFinished;

        /// <inheritdoc />
        public event EventHandler<CalibrationFinishedEventArgs> EnergyCalibrationFinished;

        /// <inheritdoc />
        public bool IsIdle
        {
            get { return isIdle; }
            private set { Set(ref isIdle, value, nameof(IsIdle)); }
        }

        /// <inheritdoc />
        public double PercentageComplete
        {
            get { return percentageComplete; }
        }

        /// <inheritdoc />
        public TimeSpan EstimatedTimeToCompletion
        {
            get { return estimatedTimeToCompletion; }
        }

        /// <inheritdoc />
        public IEnergyRange CurrentEnergyWindow
        {
            get { return currentEnergyWindow; }
            private set { Set(ref currentEnergyWindow, value, nameof(CurrentEnergyWindow)); }
        }

        /// <inheritdoc />
        public IEdSpectrum CurrentCalibrationSpectrum
        {
            get { return currentCalibrationSpectrum; }
            private set { Set(ref currentCalibrationSpectrum, value, nameof(CurrentCalibrationSpectrum)); }
        }

        /// <inheritdoc />
        public void StartCalibration(IQuantCalibrationSettings settings)
        {
            // Validation runs before the hardware is claimed, so invalid settings throw without
            // claiming anything.
            ValidationResults validation = settings.Validate();
            if (!validation.IsValid)
            {
                throw new InvalidSettingsException(validation.ValidationErrors);
            }

            // Until the thread starts, this method owns the claim and the catch below releases it
            // on any failure; after that, Run releases it.
            EdHardware.Claim();
            try
            {
                List<EdDetector> detectors = EdHardware.Configure(settings.EdSettings);
                EdSpectrum spectrum = EdHardware.CreateSpectrum(settings.EdSettings, detectors);
                // The first K line is the calibration line; MeasureBeam later fits the whole K
                // series, while CalibrateEnergy uses only this line.
                XrayLine line = ElementProperties.GetLines(settings.CalibrationElementAtomicNumber, 'K')[0];
                double halfWidth = SpectrumAnalysis.Fwhm(line.Energy);
                bool isBeam = settings.CalibrationMode == QuantCalibrationMode.BeamOffsetMeasurement;
                int target = settings.TotalCountsInSpectrum;
                IsIdle = false;
                CurrentCalibrationSpectrum = spectrum;
                // The window spans one FWHM on each side: a line at 6.0 keV with a FWHM of 0.13
                // keV gives 5.87 to 6.13 keV.
                CurrentEnergyWindow = new EnergyRange(line.Energy - halfWidth, line.Energy + halfWidth);
                // The mode and target are copied into locals before the closure is made, so
                // changing the settings object during the run does not affect it.
                acquisition.Start("Quant calibration", stop => Run(isBeam, spectrum, detectors, line, target, stop));
            }
            catch
            {
                EdHardware.Release();
                throw;
            }
        }

        /// <inheritdoc />
        public void StopCalibration()
        {
            acquisition.Stop();
        }

        private void Run(bool isBeam, EdSpectrum spectrum, List<EdDetector> detectors, XrayLine line, int target, WaitHandle stop)
        {
            Exception error = null;
            bool success = false;
            try
            {
                (isBeam ? BeamMeasurementAcquisitionStarted : EnergyCalibrationAcquisitionStarted)?.Invoke(this, EventArgs.Empty);
                success = Acquire(spectrum, detectors, line, target, stop);
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                // Released whether acquisition reached its counts, was stopped or threw, and
                // before any finished handler runs.
                EdHardware.Release();
                spectrum.IsAcquiring = false;
            }

            var finished = new CalibrationAcquisitionFinishedEventArgs(success, error);
            (isBeam ? BeamMeasurementAcquisitionFinished : EnergyCalibrationAcquisitionFinished)?.Invoke(this, finished);
            // A stopped or failed acquisition, or a handler setting Cancel, skips both the
            // calibration and its finished event, so listeners see only the acquisition-finished
            // event.
            if (success && !finished.Cancel)
            {
                error = null;
                try
                {
                    if (isBeam)
                    {
                        MeasureBeam(spectrum, line);
                    }
                    else
                    {
                        CalibrateEnergy(spectrum, detectors, line);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }

                (isBeam ? BeamMeasurementFinished : EnergyCalibrationFinished)?.Invoke(this, new CalibrationFinishedEventArgs(error));
            }

            // Set last, so IsIdle turns true only after the run's events have been raised.
            IsIdle = true;
        }

        private bool Acquire(EdSpectrum spectrum, List<EdDetector> detectors, XrayLine line, int target, WaitHandle stop)
        {
            spectrum.IsAcquiring = true;
            Stopwatch clock = Stopwatch.StartNew();
            double counted = 0;
            long total = 0;
            bool checkedPeak = false;
            while (total < target)
            {
                if (stop.WaitOne(ReadIntervalMilliseconds))
                {
                    return false;
                }

                // step is the wall-clock time since the previous read and counted adds up to the
                // stopwatch reading, so each Collect covers the time not yet collected.
                double step = clock.Elapsed.TotalSeconds - counted;
                counted += step;
                double live;
                List<short> events = EdHardware.Collect(detectors, step, out live);
                spectrum.Add(events, step, live);
                // The total is recounted from every channel on each pass, summed as long.
                total = spectrum.GetChannelData().Sum(c => (long)c);
                // Capped at 100 because the last read can overshoot the target.
                percentageComplete = Math.Min(100, 100.0 * total / target);
                // Extrapolates linearly: 50 000 counts after 10 s toward 250 000 leaves 200 000,
                // estimated at 10 × 200 000 / 50 000 = 40 s; with no counts yet it is zero.
                estimatedTimeToCompletion = total > 0 ? TimeSpan.FromSeconds(counted * Math.Max(0, target - total) / total) : TimeSpan.Zero;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PercentageComplete)));
                // Checked once, at a tenth of the target by integer division (25 000 for 250 000);
                // a read that jumps past both points is still checked before the loop ends.
                if (!checkedPeak && total >= target / 10)
                {
                    checkedPeak = true;
                    PeakMeasurement peak = SpectrumAnalysis.MeasurePeak(spectrum, Counts(spectrum), line.Energy);
                    peakInsignificant = IsInsignificant(peak);
                    if (peakInsignificant)
                    {
                        // The event's peak counts are the window's gross counts, net plus
                        // background.
                        CalibrationPeakInsignificant?.Invoke(this, new CalibrationPeakInsignificantEventArgs(
                            peak.NetCounts + peak.BackgroundCounts, peak.LowBackground, peak.HighBackground, clock.Elapsed, estimatedTimeToCompletion));
                    }
                }
            }

            return true;
        }

        private void MeasureBeam(EdSpectrum spectrum, XrayLine line)
        {
            // The whole K series is fitted together and its first fitted count taken as the
            // series' net counts.
            double counts = SpectrumAnalysis.Fit(spectrum, Counts(spectrum), new[] { ElementProperties.GetLines(line.AtomicNumber, 'K') }).Counts[0];
            // A zero or negative fit, or no live time, would give a meaningless rate, so it fails
            // the calibration, and Run reports it in the finished event.
            if (counts <= 0 || spectrum.LiveTimeSeconds <= 0)
            {
                throw new InvalidOperationException($"The {ElementProperties.GetElementSymbol(line.AtomicNumber)} {line.Name} line has no counts over the background.");
            }

            double rate = counts / spectrum.LiveTimeSeconds;
            double previous = BeamMeasurements.ReferenceRate;
            // With no stored rate (0) the measurement counts as 100%, so the first is inside
            // tolerance. Previous 2 000 counts/s and now 2 030 gives 101.5%, outside; 2 015 gives
            // 100.75%, inside.
            double percent = previous > 0 ? 100 * rate / previous : 100;
            var result = new BeamMeasurementResultEventArgs(
                Math.Abs(percent - 100) <= 100 * Tolerance ? BeamMeasurementResultStatus.InsideTolerance : BeamMeasurementResultStatus.OutsideTolerance,
                percent);
            BeamMeasurementResult?.Invoke(this, result);
            if (!result.Cancel)
            {
                BeamMeasurements.ReferenceRate = rate;
            }
        }

        private void CalibrateEnergy(EdSpectrum spectrum, List<EdDetector> detectors, XrayLine line)
        {
            PeakMeasurement peak = SpectrumAnalysis.MeasurePeak(spectrum, Counts(spectrum), line.Energy);
            // A line flagged after a tenth of the counts fails here even if the full spectrum
            // would pass.
            if (peakInsignificant || IsInsignificant(peak))
            {
                throw new InvalidOperationException($"The {ElementProperties.GetElementSymbol(line.AtomicNumber)} {line.Name} line does not stand out of the background.");
            }

            // The read-multiply-write on the shared scale happens under a lock on it, so it does
            // not interleave with other code locking the same object.
            lock (EdHardware.EnergyScale)
            {
                foreach (EdDetector detector in detectors)
                {
                    // Multiplies by expected over measured centre: a 6.00 keV line found at 6.06
                    // keV scales the factor by about 0.990.
                    EdHardware.EnergyScale[EdHardware.Id(detector)] *= line.Energy / peak.Centre;
                }
            }
        }

        private static bool IsInsignificant(PeakMeasurement peak)
        {
            // Significant means net counts above three Poisson standard deviations of the
            // background: background 400 needs more than 3 × 20 = 60; backgrounds below 1 count as
            // 1, so the threshold is at least 3.
            return peak.NetCounts < 3 * Math.Sqrt(Math.Max(1, peak.BackgroundCounts));
        }

        private static double[] Counts(EdSpectrum spectrum)
        {
            return spectrum.GetChannelData().Select(c => (double)c).ToArray();
        }

        /// <summary>
        /// Raises PropertyChanged on every call, even when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private sealed class EnergyRange : IEnergyRange
        {
            public EnergyRange(double lowerEnergy, double upperEnergy)
            {
                LowerEnergy = lowerEnergy;
                UpperEnergy = upperEnergy;
            }

            public double LowerEnergy { get; }

            public double UpperEnergy { get; }
        }
    }
}
