using System;
using System.Collections.Generic;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// What the ED hardware offers.
    /// </summary>
    public interface IEdCapabilities
    {
        /// <summary>Gets the energy ranges in keV.</summary>
        IReadOnlyList<int> AllowedEnergyRanges { get; }

        /// <summary>Gets the process times, 1 fastest to 6 slowest.</summary>
        IReadOnlyList<int> AllowedProcessTimes { get; }

        /// <summary>Gets the channel counts.</summary>
        IReadOnlyList<int> AllowedNumberOfChannels { get; }

        /// <summary>Gets a value indicating whether ED hardware is connected.</summary>
        bool HasHardwareConnection { get; }

        /// <summary>Gets the shortest acquisition time of a spectrum.</summary>
        TimeSpan MinimumAcquisitionTime { get; }

        /// <summary>Gets the longest acquisition time of a spectrum.</summary>
        TimeSpan MaximumAcquisitionTime { get; }
    }
}
