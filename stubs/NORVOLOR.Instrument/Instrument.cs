// Stand-in for the instrument: the electron microscope's EDS detectors and scan, which can't be
// had here. It is a plain device model that lets the Extender API run; the X-ray events come from
// 006's SpectrumSimulator, so every spectrum is computed from the simulator's data. The sample is
// a steel field with a few round inclusions; the detectors see the phase under the beam, and the
// electron signals are computed from its mean atomic number.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// Gets or sets the beam's X position, in fractions of the field width (0.5 is the centre).
        /// </summary>
        public double BeamX { get; set; } = 0.5;

        /// <summary>
        /// Gets or sets the beam's Y position, in fractions of the field width (0.5 is the centre).
        /// </summary>
        public double BeamY { get; set; } = 0.5;

        /// <summary>
        /// Dwells the beam at a point and reads an electron detector: the backscatter
        /// coefficient of the phase's mean atomic number (Reuter's fit), or a secondary electron
        /// yield brightened at the phase's edges, with the shot noise of the electrons counted.
        /// </summary>
        /// <param name="signal">The electron detector.</param>
        /// <param name="x">The point's X, in fractions of the field width.</param>
        /// <param name="y">The point's Y, in fractions of the field width.</param>
        /// <param name="dwell">The time the beam dwells.</param>
        /// <returns>The signal, 0 to 1.</returns>
        public double ReadSignal(ElectronSignal signal, double x, double y, TimeSpan dwell)
        {
            BeamX = x;
            BeamY = y;
            double z = Sample.MeanAtomicNumber(Sample.PhaseAt(x, y));
            double yield = signal == ElectronSignal.Backscattered
                ? -0.0254 + (0.016 * z) - (1.86e-4 * z * z) + (8.3e-7 * z * z * z)
                : 0.2 + (0.004 * z) + (Sample.IsEdge(x, y) ? 0.3 : 0);
            double electrons = Math.Max(1, dwell.TotalSeconds * 1e8 * yield);
            double gauss = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            return Math.Max(0, Math.Min(1, yield * (1 + (gauss / Math.Sqrt(electrons)))));
        }

        private readonly Random random = new Random();
    }

    /// <summary>
    /// The electron detectors of the microscope.
    /// </summary>
    public enum ElectronSignal
    {
        /// <summary>The secondary electron detector.</summary>
        SecondaryElectrons,

        /// <summary>The backscattered electron detector.</summary>
        Backscattered
    }

    /// <summary>
    /// The sample: steel, with round inclusions of TiN and of MgAl2O4 away from the field's centre,
    /// and a pure manganese standard beside it, in the field's corner beyond 0.9, 0.9.
    /// </summary>
    public static class Sample
    {
        private static readonly Tuple<double, double, double, SimulatedSpectrum>[] Inclusions =
        {
            Tuple.Create(0.25, 0.25, 0.08, SimulatedSpectrum.TiN_Inclusion),
            Tuple.Create(0.75, 0.30, 0.06, SimulatedSpectrum.MgAlO2_Inclusion),
            Tuple.Create(0.30, 0.75, 0.05, SimulatedSpectrum.TiN_Inclusion),
        };

        /// <summary>
        /// Gets the phase at a point, in fractions of the field width.
        /// </summary>
        public static SimulatedSpectrum PhaseAt(double x, double y)
        {
            if (x >= 0.9 && y >= 0.9)
            {
                return SimulatedSpectrum.Mn;
            }

            var inclusion = Inclusions.FirstOrDefault(i => Distance(i, x, y) <= i.Item3);
            return inclusion == null ? SimulatedSpectrum.Steel : inclusion.Item4;
        }

        /// <summary>
        /// Tells whether a point lies on an inclusion's rim.
        /// </summary>
        public static bool IsEdge(double x, double y)
        {
            return Inclusions.Any(i => Math.Abs(Distance(i, x, y) - i.Item3) < 0.005);
        }

        /// <summary>
        /// Gets a phase's mean atomic number, by mass.
        /// </summary>
        public static double MeanAtomicNumber(SimulatedSpectrum phase)
        {
            return phase == SimulatedSpectrum.TiN_Inclusion ? 19.2 : phase == SimulatedSpectrum.MgAlO2_Inclusion ? 10.4 : phase == SimulatedSpectrum.Mn ? 25 : 25.9;
        }

        private static double Distance(Tuple<double, double, double, SimulatedSpectrum> inclusion, double x, double y)
        {
            return Math.Sqrt(((x - inclusion.Item1) * (x - inclusion.Item1)) + ((y - inclusion.Item2) * (y - inclusion.Item2)));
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
        DrivingOut,

        /// <summary>Stopped between the ends of its travel.</summary>
        Stopped
    }

    /// <summary>
    /// The cooling of an EDS detector's sensor.
    /// </summary>
    public enum ThermalState
    {
        /// <summary>Cooling is off; the detector cannot count.</summary>
        Standby,

        /// <summary>Cooling down to its working temperature.</summary>
        CoolingDown,

        /// <summary>At its working temperature, ready to count.</summary>
        Operating
    }

    /// <summary>
    /// An EDS detector with its pulse processor, slide, shutter, cooling and overload protection.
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
        private readonly Dictionary<SimulatedSpectrum, SpectrumSimulator> simulators;
        private readonly SpectrumSimulator simulator;
        private Timer slideTimer;
        private Timer thermalTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="EdDetector"/> class, inserted, cooled, its
        /// shutter (if it has one) open.
        /// </summary>
        /// <param name="edDeviceId">The pulse processor's id.</param>
        /// <param name="detectorDeviceId">The detector's (slide's) id.</param>
        /// <param name="hasSlideMotor">Whether the slide is motorised.</param>
        /// <param name="inputCountRate">X-rays per second reaching the inserted detector.</param>
        /// <param name="sample">The simulated sample's matrix under the beam.</param>
        public EdDetector(string edDeviceId, string detectorDeviceId, bool hasSlideMotor, double inputCountRate, SimulatedSpectrum sample)
        {
            EdDeviceId = edDeviceId;
            DetectorDeviceId = detectorDeviceId;
            HasSlideMotor = hasSlideMotor;
            HasShutter = hasSlideMotor;
            InputCountRate = inputCountRate;
            simulator = new SpectrumSimulator(sample);
            simulators = new[] { SimulatedSpectrum.TiN_Inclusion, SimulatedSpectrum.MgAlO2_Inclusion, SimulatedSpectrum.Mn }
                .ToDictionary(p => p, p => new SpectrumSimulator(p));
            simulators[SimulatedSpectrum.Steel] = simulator;
        }

        /// <summary>Raised when the slide, shutter, cooling or overload protection changes.</summary>
        public event EventHandler StateChanged;

        /// <summary>Gets the pulse processor's id.</summary>
        public string EdDeviceId { get; }

        /// <summary>Gets the detector's (slide's) id.</summary>
        public string DetectorDeviceId { get; }

        /// <summary>Gets a value indicating whether the slide is motorised.</summary>
        public bool HasSlideMotor { get; }

        /// <summary>Gets a value indicating whether the detector has a shutter (the motorised one does).</summary>
        public bool HasShutter { get; }

        /// <summary>Gets where the slide is.</summary>
        public SlideState SlideState { get; private set; } = SlideState.Inserted;

        /// <summary>Gets how long the slide takes to move in or out.</summary>
        public TimeSpan SlideTravelTime { get; } = TimeSpan.FromMilliseconds(200);

        /// <summary>Gets a value indicating whether the detector's high voltage is on.</summary>
        public bool IsHighVoltageOn { get; } = true;

        /// <summary>Gets the X-rays per second reaching the detector when it is inserted.</summary>
        public double InputCountRate { get; }

        /// <summary>
        /// Gets or sets the pulse processor's gain relative to its calibration: an event's channel,
        /// spread within its width, is multiplied by it (1 when calibrated; set otherwise to simulate a drift).
        /// </summary>
        public double Gain { get; set; } = 1;

        /// <summary>Gets a value indicating whether the shutter is open (always, without a shutter).</summary>
        public bool IsShutterOpen { get; private set; } = true;

        /// <summary>Gets a value indicating whether overload protection closed the shutter.</summary>
        public bool IsOverloadClosed { get; private set; }

        /// <summary>Gets the sensor's cooling.</summary>
        public ThermalState ThermalState { get; private set; } = ThermalState.Operating;

        /// <summary>Gets how long the sensor takes to cool down.</summary>
        public TimeSpan CoolDownTime { get; } = TimeSpan.FromMilliseconds(300);

        /// <summary>Gets a value indicating whether overload protection is on.</summary>
        public bool OverloadDetectionEnabled { get; private set; } = true;

        /// <summary>Gets the input count rate above which the shutter closes, in counts per second.</summary>
        public float OverloadThreshold { get; private set; } = 500000;

        /// <summary>Gets how long the rate must stay above the threshold, in seconds.</summary>
        public float OverloadDelay { get; private set; } = 1;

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
            set { lock (syncLock) { foreach (var s in simulators.Values) { s.EnergyRange_keV = value; } } }
        }

        /// <summary>Gets or sets the process time, 1 to 6.</summary>
        public int ProcessTime
        {
            get { lock (syncLock) { return simulator.ProcessTimeIndex; } }
            set { lock (syncLock) { foreach (var s in simulators.Values) { s.ProcessTimeIndex = value; } } }
        }

        /// <summary>
        /// Gets the fraction of time the pulse processor is free to take an event: a paralysable
        /// dead time of 40 µs per event at process time 1, doubling with each step.
        /// </summary>
        public double LiveFraction
        {
            get
            {
                return Math.Exp(-CountedRate * 40e-6 * (1 << (ProcessTime - 1)));
            }
        }

        /// <summary>Gets the processed events per second.</summary>
        public double OutputCountRate
        {
            get { return CountedRate * LiveFraction; }
        }

        /// <summary>Gets the dead time in percent.</summary>
        public double DeadTimePercent
        {
            get { return 100 * (1 - LiveFraction); }
        }

        private double CountedRate
        {
            get
            {
                bool counts = SlideState == SlideState.Inserted && IsHighVoltageOn && IsShutterOpen && ThermalState == ThermalState.Operating;
                return counts ? InputCountRate : 0;
            }
        }

        /// <summary>
        /// Counts for a while: the processed X-ray events of the phase under the beam, as
        /// channel numbers.
        /// </summary>
        /// <param name="realSeconds">The time counted.</param>
        /// <param name="liveSeconds">Receives the part of it the processor was live.</param>
        /// <returns>One channel number per event.</returns>
        public short[] Collect(double realSeconds, out double liveSeconds)
        {
            lock (syncLock)
            {
                SpectrumSimulator phase = simulators[Sample.PhaseAt(Hardware.Microscope.BeamX, Hardware.Microscope.BeamY)];
                liveSeconds = realSeconds * LiveFraction;
                var events = new short[Poisson(OutputCountRate * realSeconds)];
                for (int i = 0; i < events.Length; i++)
                {
                    events[i] = (short)Math.Round((phase.GetSpectrumEvent() + random.NextDouble() - 0.5) * Gain);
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

                return sum / strobes * Gain;
            }
        }

        /// <summary>Drives the slide in; refused without a motor or unless retracted or stopped.</summary>
        public void DriveIn()
        {
            Move(SlideState.Retracted, SlideState.DrivingIn, SlideState.Inserted);
        }

        /// <summary>Drives the slide out; refused without a motor or unless inserted or stopped.</summary>
        public void DriveOut()
        {
            Move(SlideState.Inserted, SlideState.DrivingOut, SlideState.Retracted);
        }

        /// <summary>Stops the moving slide where it is; refused unless it moves.</summary>
        public void StopSlide()
        {
            Change(() =>
            {
                if (SlideState != SlideState.DrivingIn && SlideState != SlideState.DrivingOut)
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} cannot stop: the slide is {SlideState}.");
                }

                slideTimer?.Dispose();
                SlideState = SlideState.Stopped;
            });
        }

        /// <summary>Opens the shutter; refused without a shutter.</summary>
        public void OpenShutter()
        {
            SetShutter(true);
        }

        /// <summary>Closes the shutter; refused without a shutter.</summary>
        public void CloseShutter()
        {
            SetShutter(false);
        }

        /// <summary>Starts cooling the sensor, which is operating after <see cref="CoolDownTime"/>; refused unless in standby.</summary>
        public void StartCooling()
        {
            Change(() =>
            {
                if (ThermalState != ThermalState.Standby)
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} is already {ThermalState}.");
                }

                ThermalState = ThermalState.CoolingDown;
                thermalTimer?.Dispose();
                thermalTimer = new Timer(_ => Change(() => ThermalState = ThermalState.Operating), null, CoolDownTime, Timeout.InfiniteTimeSpan);
            });
        }

        /// <summary>Turns cooling off; refused while in standby.</summary>
        public void StopCooling()
        {
            Change(() =>
            {
                if (ThermalState == ThermalState.Standby)
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} is already in standby.");
                }

                thermalTimer?.Dispose();
                ThermalState = ThermalState.Standby;
            });
        }

        /// <summary>
        /// Sets the overload protection: on, the shutter closes when the input count rate is above
        /// the threshold for the delay.
        /// </summary>
        /// <param name="enabled">Whether the protection is on.</param>
        /// <param name="threshold">The threshold in counts per second, positive.</param>
        /// <param name="delay">The delay in seconds, 0 to 10.</param>
        public void SetOverload(bool enabled, float threshold, float delay)
        {
            if (threshold <= 0 || delay < 0 || delay > 10)
            {
                throw new ArgumentOutOfRangeException(nameof(threshold), "The threshold must be positive and the delay 0 to 10 s.");
            }

            Change(() =>
            {
                OverloadDetectionEnabled = enabled;
                OverloadThreshold = threshold;
                OverloadDelay = delay;
                bool overloaded = enabled && HasShutter && InputCountRate > threshold;
                if (overloaded)
                {
                    IsShutterOpen = false;
                }

                IsOverloadClosed = overloaded;
            });
        }

        private void SetShutter(bool open)
        {
            Change(() =>
            {
                if (!HasShutter)
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} has no shutter.");
                }

                IsShutterOpen = open;
                IsOverloadClosed = false;
            });
        }

        private void Move(SlideState from, SlideState moving, SlideState to)
        {
            Change(() =>
            {
                if (!HasSlideMotor || (SlideState != from && SlideState != SlideState.Stopped))
                {
                    throw new InvalidOperationException($"{DetectorDeviceId} cannot move: the slide is {SlideState}{(HasSlideMotor ? string.Empty : " and has no motor")}.");
                }

                SlideState = moving;
                slideTimer?.Dispose();
                slideTimer = new Timer(_ => Change(() => SlideState = to), null, SlideTravelTime, Timeout.InfiniteTimeSpan);
            });
        }

        private void Change(Action change)
        {
            lock (syncLock)
            {
                change();
            }

            StateChanged?.Invoke(this, EventArgs.Empty);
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
