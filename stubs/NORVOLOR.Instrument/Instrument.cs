// Stand-in for the instrument: the electron microscope's EDS detectors and scan, which can't be
// had here. It is a plain device model that lets the Extender API run; the X-ray events come from
// 006's SpectrumSimulator, so every spectrum is computed from the simulator's data.
using System;
using System.Collections.Generic;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Simulation.Ed;

namespace NORVOLOR.Instrument
{
    /// <summary>
    /// The instrument's hardware on this machine: its EDS detectors and its microscope.
    /// </summary>
    public static class Hardware
    {
        /// <summary>
        /// The EDS detectors: one on a motorised slide, one on a manual slide, both looking at
        /// the same steel sample.
        /// </summary>
        public static IReadOnlyList<EdDetector> EdDetectors { get; } = new[]
        {
            new EdDetector("Simulated_EDS1", "Simulated_Slide1", true, 2000, SimulatedSpectrum.Steel),
            new EdDetector("Simulated_EDS2", "Simulated_Slide2", false, 1000, SimulatedSpectrum.Steel),
        };

        /// <summary>
        /// The microscope whose scan drives XSync maps.
        /// </summary>
        public static Microscope Microscope { get; } = new Microscope();
    }

    /// <summary>
    /// The microscope's beam scan, which gates the detectors pixel by pixel in XSync mode.
    /// </summary>
    public sealed class Microscope
    {
        /// <summary>
        /// Gets or sets the time the beam dwells on each pixel.
        /// </summary>
        public TimeSpan PixelDwellTime { get; set; } = TimeSpan.FromMilliseconds(1);

        /// <summary>
        /// Scans the beam along a line of pixels, returning when the line is done.
        /// </summary>
        /// <param name="pixels">The number of pixels in the line.</param>
        /// <param name="stop">Signalled to stop the scan.</param>
        /// <returns>true if the line was scanned; false if the scan was stopped.</returns>
        public bool ScanLine(int pixels, WaitHandle stop)
        {
            return !stop.WaitOne(TimeSpan.FromTicks(PixelDwellTime.Ticks * pixels));
        }
    }

    /// <summary>
    /// Where an EDS detector's slide is.
    /// </summary>
    public enum SlideState
    {
        /// <summary>Out of the chamber.</summary>
        Retracted,

        /// <summary>Moving in.</summary>
        DrivingIn,

        /// <summary>In the analysis position.</summary>
        Inserted,

        /// <summary>Moving out.</summary>
        DrivingOut
    }

    /// <summary>
    /// An EDS detector with its pulse processor and slide.
    /// </summary>
    public sealed class EdDetector
    {
        /// <summary>
        /// The events are channel numbers of this many channels to the energy range, channel 0
        /// lying below zero energy (see <see cref="MeasureZeroChannel"/>).
        /// </summary>
        public const int ChannelsPerRange = 1000;

        private readonly object syncLock = new object();
        private readonly Random random = new Random();
        private readonly SpectrumSimulator simulator;
        private Timer slideTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="EdDetector"/> class, inserted.
        /// </summary>
        /// <param name="edDeviceId">The pulse processor's id.</param>
        /// <param name="detectorDeviceId">The detector's (slide's) id.</param>
        /// <param name="hasSlideMotor">Whether the slide is motorised.</param>
        /// <param name="inputCountRate">X-rays per second reaching the inserted detector.</param>
        /// <param name="sample">The simulated sample under the beam.</param>
        public EdDetector(string edDeviceId, string detectorDeviceId, bool hasSlideMotor, double inputCountRate, SimulatedSpectrum sample)
        {
            EdDeviceId = edDeviceId;
            DetectorDeviceId = detectorDeviceId;
            HasSlideMotor = hasSlideMotor;
            InputCountRate = inputCountRate;
            simulator = new SpectrumSimulator(sample);
        }

        /// <summary>Gets the pulse processor's id.</summary>
        public string EdDeviceId { get; }

        /// <summary>Gets the detector's (slide's) id.</summary>
        public string DetectorDeviceId { get; }

        /// <summary>Gets a value indicating whether the slide is motorised.</summary>
        public bool HasSlideMotor { get; }

        /// <summary>Gets where the slide is.</summary>
        public SlideState SlideState { get; private set; } = SlideState.Inserted;

        /// <summary>Gets or sets how long the slide takes to move in or out.</summary>
        public TimeSpan SlideTravelTime { get; } = TimeSpan.FromMilliseconds(200);

        /// <summary>Gets or sets a value indicating whether the detector's high voltage is on.</summary>
        public bool IsHighVoltageOn { get; set; } = true;

        /// <summary>Gets or sets the X-rays per second reaching the detector when it is inserted.</summary>
        public double InputCountRate { get; set; }

        /// <summary>Gets the energy ranges (keV) the pulse processor offers.</summary>
        public IReadOnlyList<int> EnergyRanges { get; } = new[] { 5, 10, 20, 40 };

        /// <summary>Gets the process times (1 fastest to 6 slowest) the pulse processor offers.</summary>
        public IReadOnlyList<int> ProcessTimes { get; } = new[] { 1, 2, 3, 4, 5, 6 };

        /// <summary>Gets the channel counts the pulse processor offers.</summary>
        public IReadOnlyList<int> ChannelCounts { get; } = new[] { 1024, 2048, 4096 };

        /// <summary>Gets or sets the energy range in keV.</summary>
        public int EnergyRange
        {
            get { lock (syncLock) { return simulator.EnergyRange_keV; } }
            set { lock (syncLock) { simulator.EnergyRange_keV = value; } }
        }

        /// <summary>Gets or sets the process time, 1 to 6.</summary>
        public int ProcessTime
        {
            get { lock (syncLock) { return simulator.ProcessTimeIndex; } }
            set { lock (syncLock) { simulator.ProcessTimeIndex = value; } }
        }

        /// <summary>
        /// Gets the fraction of time the pulse processor is free to take an event: a paralysable
        /// dead time of 40 µs per event at process time 1, doubling with each step.
        /// </summary>
        public double LiveFraction
        {
            get
            {
                double rate = SlideState == SlideState.Inserted && IsHighVoltageOn ? InputCountRate : 0;
                return Math.Exp(-rate * 40e-6 * (1 << (ProcessTime - 1)));
            }
        }

        /// <summary>Gets the processed events per second.</summary>
        public double OutputCountRate
        {
            get { return (SlideState == SlideState.Inserted && IsHighVoltageOn ? InputCountRate : 0) * LiveFraction; }
        }

        /// <summary>Gets the dead time in percent.</summary>
        public double DeadTimePercent
        {
            get { return 100 * (1 - LiveFraction); }
        }

        /// <summary>
        /// Counts for a while: the processed X-ray events, as channel numbers.
        /// </summary>
        /// <param name="realSeconds">The time counted.</param>
        /// <param name="liveSeconds">Receives the part of it the processor was live.</param>
        /// <returns>One channel number per event.</returns>
        public short[] Collect(double realSeconds, out double liveSeconds)
        {
            lock (syncLock)
            {
                liveSeconds = realSeconds * LiveFraction;
                var events = new short[Poisson(OutputCountRate * realSeconds)];
                for (int i = 0; i < events.Length; i++)
                {
                    events[i] = simulator.GetSpectrumEvent();
                }

                return events;
            }
        }

        /// <summary>
        /// Measures the zero-energy channel from the processor's strobe (zero) peak.
        /// </summary>
        /// <param name="strobes">The number of strobe events to average.</param>
        /// <returns>The mean strobe channel.</returns>
        public double MeasureZeroChannel(int strobes)
        {
            lock (syncLock)
            {
                double sum = 0;
                for (int i = 0; i < strobes; i++)
                {
                    sum += simulator.GetStrobeEvent();
                }

                return sum / strobes;
            }
        }

        /// <summary>Drives the slide in; refused without a motor or unless retracted.</summary>
        public void DriveIn()
        {
            Move(SlideState.Retracted, SlideState.DrivingIn, SlideState.Inserted);
        }

        /// <summary>Drives the slide out; refused without a motor or unless inserted.</summary>
        public void DriveOut()
        {
            Move(SlideState.Inserted, SlideState.DrivingOut, SlideState.Retracted);
        }

        private void Move(SlideState from, SlideState moving, SlideState to)
        {
            lock (syncLock)
            {
                if (!HasSlideMotor || SlideState != from)
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} cannot move: the slide is {SlideState}{(HasSlideMotor ? string.Empty : " and has no motor")}.");
                }

                SlideState = moving;
                slideTimer?.Dispose();
                slideTimer = new Timer(_ => { lock (syncLock) { SlideState = to; } }, null, SlideTravelTime, Timeout.InfiniteTimeSpan);
            }
        }

        private int Poisson(double mean)
        {
            if (mean <= 0)
            {
                return 0;
            }

            if (mean > 30)
            {
                double gauss = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
                return Math.Max(0, (int)Math.Round(mean + Math.Sqrt(mean) * gauss));
            }

            int count = -1;
            for (double product = 1, limit = Math.Exp(-mean); product > limit; count++)
            {
                product *= random.NextDouble();
            }

            return count;
        }
    }
}
