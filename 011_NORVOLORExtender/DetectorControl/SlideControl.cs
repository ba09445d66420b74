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
        }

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
            get { return new SlideStatus(detector.SlideState); }
        }

        /// <inheritdoc />
        public bool CanDriveIn()
        {
            return HasMotorControl && detector.SlideState == SlideState.Retracted;
        }

        /// <inheritdoc />
        public bool CanDriveOut()
        {
            return HasMotorControl && detector.SlideState == SlideState.Inserted;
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

        private static void Command(Action command)
        {
            try
            {
                command();
            }
            catch (InvalidOperationException e)
            {
                throw new DetectorControlException(e.Message, e);
            }
        }

        private sealed class SlideStatus : ISlideStatus
        {
            public SlideStatus(SlideState state)
            {
                PositionState = state == SlideState.Inserted ? DetectorSlidePositionState.Inserted
                    : state == SlideState.Retracted ? DetectorSlidePositionState.Retracted
                    : DetectorSlidePositionState.Intermediate;
                Activity = state == SlideState.DrivingIn ? DetectorSlideActivity.DrivingIn
                    : state == SlideState.DrivingOut ? DetectorSlideActivity.DrivingOut
                    : DetectorSlideActivity.Idle;
            }

            public DetectorSlidePositionState PositionState { get; }

            public DetectorSlideActivity Activity { get; }
        }
    }
}
