/*
 * Wraps one detector's slide motor: its Can methods read the detector's slide state, its commands
 * drive the slide, and StatusChanged repeats each detector state change. Status builds a fresh
 * snapshot that maps the detector's single SlideState into a position and an activity. The static
 * Command helper is shared with the detector control to give all refused detector commands one
 * exception type.
 */
using System;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of an instrument detector's slide.
    /// </summary>
    internal sealed class SlideControl : ISlideControl, ISlideCapabilities
    {
        private readonly EdDetector detector;

        public SlideControl(EdHardwareId hardwareId, EdDetector detector)
        {
            HardwareId = hardwareId;
            this.detector = detector;
            detector.StateChanged += (sender, e) => StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public event EventHandler StatusChanged;

        /// <inheritdoc />
        public EdHardwareId HardwareId { get; }

        /// <inheritdoc />
        public ISlideCapabilities Capabilities
        {
            get { return this; }
        }

        /// <inheritdoc />
        public bool HasMotorControl
        {
            get { return detector.HasSlideMotor; }
        }

        /// <inheritdoc />
        public ISlideStatus Status
        {
            // A new snapshot on each read; it does not follow later changes, so callers re-read
            // after StatusChanged.
            get { return new SlideStatus(detector.SlideState); }
        }

        /// <inheritdoc />
        public bool CanDriveIn()
        {
            // Stopped counts as a start point, so a slide halted mid-travel can drive either way.
            return HasMotorControl && (detector.SlideState == SlideState.Retracted || detector.SlideState == SlideState.Stopped);
        }

        /// <inheritdoc />
        public bool CanDriveOut()
        {
            return HasMotorControl && (detector.SlideState == SlideState.Inserted || detector.SlideState == SlideState.Stopped);
        }

        /// <inheritdoc />
        public bool CanStop()
        {
            // Only a moving slide can stop; Stopped, Inserted and Retracted give false.
            return detector.SlideState == SlideState.DrivingIn || detector.SlideState == SlideState.DrivingOut;
        }

        /// <inheritdoc />
        public void Stop()
        {
            Command(detector.StopSlide);
        }

        /// <inheritdoc />
        public void DriveIn()
        {
            Command(detector.DriveIn);
        }

        /// <inheritdoc />
        public void DriveOut()
        {
            Command(detector.DriveOut);
        }

        /// <summary>
        /// Runs a command of the detector, its refusal thrown as a <see cref="DetectorControlException"/>.
        /// </summary>
        internal static void Command(Action command)
        {
            try
            {
                // Only InvalidOperationException and ArgumentException are rewrapped, keeping
                // their message and the original as inner exception; any other exception
                // propagates as is.
                command();
            }
            catch (Exception e) when (e is InvalidOperationException || e is ArgumentException)
            {
                throw new DetectorControlException(e.Message, e);
            }
        }

        private sealed class SlideStatus : ISlideStatus
        {
            public SlideStatus(SlideState state)
            {
                // Stopped and both driving states fall to Intermediate, and Full is never
                // produced.
                PositionState = state == SlideState.Inserted ? DetectorSlidePositionState.Inserted
                    : state == SlideState.Retracted ? DetectorSlidePositionState.Retracted
                    : DetectorSlidePositionState.Intermediate;
                // For example, DrivingOut gives Intermediate and DrivingOut, while Stopped gives
                // Intermediate and Idle; MovingOutAutoRetract is never produced.
                Activity = state == SlideState.DrivingIn ? DetectorSlideActivity.DrivingIn
                    : state == SlideState.DrivingOut ? DetectorSlideActivity.DrivingOut
                    : DetectorSlideActivity.Idle;
            }

            public DetectorSlidePositionState PositionState { get; }

            public DetectorSlideActivity Activity { get; }
        }
    }
}
