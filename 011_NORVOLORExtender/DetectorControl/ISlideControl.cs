using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of an ED detector's slide.
    /// </summary>
    public interface ISlideControl
    {
        /// <summary>Gets the detector's hardware id.</summary>
        EdHardwareId HardwareId { get; }

        /// <summary>Gets what the slide can do.</summary>
        ISlideCapabilities Capabilities { get; }

        /// <summary>Gets the slide's position and activity now.</summary>
        ISlideStatus Status { get; }

        /// <summary>Tells whether the slide can drive in now.</summary>
        /// <returns>true if it has a motor and is retracted and still.</returns>
        bool CanDriveIn();

        /// <summary>Tells whether the slide can drive out now.</summary>
        /// <returns>true if it has a motor and is inserted and still.</returns>
        bool CanDriveOut();

        /// <summary>Starts driving the slide in.</summary>
        /// <exception cref="DetectorControlException">The slide refused.</exception>
        void DriveIn();

        /// <summary>Starts driving the slide out.</summary>
        /// <exception cref="DetectorControlException">The slide refused.</exception>
        void DriveOut();
    }
}
