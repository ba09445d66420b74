using System;
using System.Collections.Generic;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The ED hardware settings of an acquisition. They are checked against the hardware's
    /// capabilities when the acquisition starts.
    /// </summary>
    public interface IEdSettings
    {
        /// <summary>Gets or sets the energy range in keV.</summary>
        int EnergyRange { get; set; }

        /// <summary>Gets or sets the process time, 1 fastest to 6 slowest.</summary>
        int ProcessTime { get; set; }

        /// <summary>Gets or sets the number of channels.</summary>
        int NumberOfChannels { get; set; }

        /// <summary>Gets or sets which time ends a timed acquisition.</summary>
        EdAcquireMode AcquisitionMode { get; set; }

        /// <summary>Gets or sets the time in which data is reported.</summary>
        EdTimeMode TimeMode { get; set; }

        /// <summary>Gets or sets the acquisition time of a timed acquisition.</summary>
        TimeSpan AcquisitionTime { get; set; }

        /// <summary>
        /// Gets or sets the primary device, whose zero peak sets the spectra's energy offset.
        /// </summary>
        /// <exception cref="InvalidOperationException">The device is unknown.</exception>
        EdHardwareId PrimaryHardwareId { get; set; }

        /// <summary>Gets or sets a value indicating whether the devices choose the energy range.</summary>
        bool AutoEnergyRange { get; set; }

        /// <summary>Gets or sets a value indicating whether the devices choose the process time.</summary>
        bool AutoProcessTime { get; set; }

        /// <summary>Gets or sets a value indicating whether the devices choose the number of channels.</summary>
        bool AutoNumberOfChannels { get; set; }

        /// <summary>Gets or sets a value indicating whether the devices follow the scan's timing (XSync line sync).</summary>
        bool SynchronizationModeSlave { get; set; }

        /// <summary>Gets whether each device counts.</summary>
        IReadOnlyDictionary<EdHardwareId, bool> IsHardwareEnabled { get; }

        /// <summary>
        /// Enables or disables a device. The last enabled device stays enabled; a disabled primary
        /// device passes its role to an enabled one.
        /// </summary>
        /// <param name="hardwareId">The device.</param>
        /// <param name="isEnabled">Whether it counts.</param>
        /// <exception cref="KeyNotFoundException">The device is unknown.</exception>
        void EnableDevice(EdHardwareId hardwareId, bool isEnabled);

        /// <summary>
        /// Takes every setting from other settings.
        /// </summary>
        /// <param name="other">The settings to copy.</param>
        void CopyFrom(IEdSettings other);
    }
}
