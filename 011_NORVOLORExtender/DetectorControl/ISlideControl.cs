using System;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of an ED detector's slide.
    /// </summary>
    public interface ISlideControl
    {
        /// <summary>Raised when the slide's position or activity changes.</summary>
        event EventHandler StatusChanged;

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

        /// <summary>Tells whether the slide can be stopped now.</summary>
        /// <returns>true while it moves.</returns>
        bool CanStop();

        /// <summary>Stops the moving slide where it is.</summary>
        /// <exception cref="DetectorControlException">The slide refused.</exception>
        void Stop();

        /// <summary>Starts driving the slide in.</summary>
        /// <exception cref="DetectorControlException">The slide refused.</exception>
        void DriveIn();

        /// <summary>Starts driving the slide out.</summary>
        /// <exception cref="DetectorControlException">The slide refused.</exception>
        void DriveOut();
    }
}
