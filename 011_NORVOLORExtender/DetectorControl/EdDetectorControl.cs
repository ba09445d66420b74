using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of one of the instrument's ED detectors.
    /// </summary>
    internal sealed class EdDetectorControl : IEdDetectorControl, IDetectorStatus
    {
        private readonly EdDetector detector;

        public EdDetectorControl(EdHardwareId hardwareId, EdDetector detector)
        {
            this.detector = detector;
            SlideControl = new SlideControl(hardwareId, detector);
        }

        /// <inheritdoc />
        public ISlideControl SlideControl { get; }

        /// <inheritdoc />
        public IDetectorStatus DetectorStatus
        {
            get { return this; }
        }

        /// <inheritdoc />
        public string StatusDescription
        {
            get
            {
                return $"{detector.DetectorDeviceId}: slide {detector.SlideState}"
                    + (detector.HasSlideMotor ? string.Empty : " (no slide motor)")
                    + (detector.IsHighVoltageOn ? string.Empty : ", high voltage off");
            }
        }
    }
}
