/*
 * Presents one instrument detector through several control and status interfaces at once, with
 * most of them returning this same object. Reads go straight to the wrapped detector on each call,
 * so the values are never cached. Commands run through SlideControl.Command, which turns the
 * detector's InvalidOperationException or ArgumentException into a DetectorControlException. A
 * single StatusChanged event, fed by the detector's StateChanged, serves the thermal, shutter and
 * overload views together.
 */
using System;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of one of the instrument's ED detectors: its slide, shutter, cooling and overload
    /// protection.
    /// </summary>
    internal sealed class EdDetectorControl : IEdDetectorControl, IDetectorStatus, IThermalControl, IThermalStatus, IShutterControl, IShutterStatus, IOverloadControl, IOverloadStatus
    {
        /// <summary>
        /// The one detector that every property and command reads or drives; the slide control
        /// built in the constructor shares it.
        /// </summary>
        private readonly EdDetector detector;

        public EdDetectorControl(EdHardwareId hardwareId, EdDetector detector)
        {
            this.detector = detector;
            SlideControl = new SlideControl(hardwareId, detector);
            // The handler forwards every detector state change with this object as sender,
            // whatever changed, so subscribers must re-read Status to see what moved.
            detector.StateChanged += (sender, e) => StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the detector's state changes; the thermal, shutter and overload controls
        /// share it.
        /// </summary>
        public event EventHandler StatusChanged;

        /// <inheritdoc />
        public ISlideControl SlideControl { get; }

        /// <inheritdoc />
        public IShutterControl ShutterControl
        {
            // A detector without a shutter gives null here; the shutter and overload Can methods
            // still check HasShutter for callers holding this object through another interface.
            get { return detector.HasShutter ? this : null; }
        }

        /// <inheritdoc />
        public IThermalControl ThermalControl
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IOverloadControl OverloadControl
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IDetectorStatus DetectorStatus
        {
            get { return this; }
        }

        /// <inheritdoc />
        public bool IsDetectorReady
        {
            // All four must hold; for example, an inserted, cooled, shutter-open detector with
            // high voltage off is not ready.
            get { return detector.SlideState == SlideState.Inserted && detector.IsHighVoltageOn && detector.IsShutterOpen && detector.ThermalState == ThermalState.Operating; }
        }

        /// <inheritdoc />
        public string StatusDescription
        {
            get
            {
                // Only abnormal extras are appended: an inserted, motorised, high-voltage,
                // operating, shutter-open detector gives "id: slide Inserted, Operating".
                return $"{detector.DetectorDeviceId}: slide {detector.SlideState}"
                    + (detector.HasSlideMotor ? string.Empty : " (no slide motor)")
                    + (detector.IsHighVoltageOn ? string.Empty : ", high voltage off")
                    + $", {detector.ThermalState}"
                    + (detector.IsShutterOpen ? string.Empty : ", shutter closed");
            }
        }

        /// <inheritdoc />
        IThermalStatus IThermalControl.Status
        {
            get { return this; }
        }

        /// <inheritdoc />
        public DetectorOperatingState OperatingState
        {
            // The cast keeps the numeric value, so ThermalState's members must sit in the same
            // order as Standby, CoolingDown, Operating.
            get { return (DetectorOperatingState)detector.ThermalState; }
        }

        /// <inheritdoc />
        IShutterStatus IShutterControl.Status
        {
            get { return this; }
        }

        /// <inheritdoc />
        public bool Enabled
        {
            get { return detector.HasShutter; }
        }

        /// <inheritdoc />
        public DetectorShutterState State
        {
            // An overload closure is checked first, so it wins over a plain open or closed
            // reading; Fault is never returned.
            get { return detector.IsOverloadClosed ? DetectorShutterState.OverLoadClosed : detector.IsShutterOpen ? DetectorShutterState.Open : DetectorShutterState.Closed; }
        }

        /// <inheritdoc />
        IOverloadStatus IOverloadControl.Status
        {
            get { return this; }
        }

        /// <inheritdoc />
        public bool OverloadDetectionEnabled
        {
            get { return detector.OverloadDetectionEnabled; }
        }

        /// <inheritdoc />
        public float OverloadDelay
        {
            get { return detector.OverloadDelay; }
        }

        /// <inheritdoc />
        public float OverloadThreshold
        {
            get { return detector.OverloadThreshold; }
        }

        /// <inheritdoc />
        public LowMagInterlock LowMagInterlock
        {
            // Always NoInformation, whatever the microscope reports.
            get { return LowMagInterlock.NoInformation; }
        }

        /// <inheritdoc />
        public bool CanEnterAutomaticMode()
        {
            return detector.ThermalState == ThermalState.Standby;
        }

        /// <inheritdoc />
        public bool CanEnterStandbyMode()
        {
            return detector.ThermalState != ThermalState.Standby;
        }

        /// <inheritdoc />
        public void EnterAutomaticMode()
        {
            // A refusal arrives as DetectorControlException, and any other exception type passes
            // through unchanged.
            DetectorControl.SlideControl.Command(detector.StartCooling);
        }

        /// <inheritdoc />
        public void EnterStandbyMode()
        {
            DetectorControl.SlideControl.Command(detector.StopCooling);
        }

        /// <inheritdoc />
        public bool CanOpenShutter()
        {
            return detector.HasShutter && !detector.IsShutterOpen;
        }

        /// <inheritdoc />
        public bool CanCloseShutter()
        {
            return detector.HasShutter && detector.IsShutterOpen;
        }

        /// <inheritdoc />
        public void OpenShutter()
        {
            DetectorControl.SlideControl.Command(detector.OpenShutter);
        }

        /// <inheritdoc />
        public void CloseShutter()
        {
            DetectorControl.SlideControl.Command(detector.CloseShutter);
        }

        /// <inheritdoc />
        public bool CanToggleOverloadDetection()
        {
            return detector.HasShutter;
        }

        /// <inheritdoc />
        public void ToggleOverloadDetection(bool enable)
        {
            // SetOverload always takes all three settings, so each change re-reads the current
            // threshold and delay inside the command and writes them back alongside the new flag.
            DetectorControl.SlideControl.Command(() => detector.SetOverload(enable, detector.OverloadThreshold, detector.OverloadDelay));
        }

        /// <inheritdoc />
        public bool CanSetOverloadDelay(float value)
        {
            // Both ends are inclusive: 0 and 10 pass, 10.5 or -0.1 fail.
            return detector.HasShutter && value >= 0 && value <= 10;
        }

        /// <inheritdoc />
        public void SetOverloadDelay(float value)
        {
            DetectorControl.SlideControl.Command(() => detector.SetOverload(detector.OverloadDetectionEnabled, detector.OverloadThreshold, value));
        }

        /// <inheritdoc />
        public bool CanSetOverloadThreshold(float value)
        {
            // Zero is refused; only a strictly positive rate passes.
            return detector.HasShutter && value > 0;
        }

        /// <inheritdoc />
        public void SetOverloadThreshold(float value)
        {
            DetectorControl.SlideControl.Command(() => detector.SetOverload(detector.OverloadDetectionEnabled, value, detector.OverloadDelay));
        }
    }
}
