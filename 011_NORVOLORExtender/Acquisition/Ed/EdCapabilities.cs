/*
 * Works out which ED settings every detector of the instrument accepts, and checks settings
 * against them. The constructor keeps only the energy ranges, process times and channel counts
 * that all given detectors share, and these lists stay fixed afterwards. Check tests one settings
 * object against those lists and adds one message for each fault it finds. The hardware connection
 * is read again from EdHardware.Detectors on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// What every ED device of the instrument offers.
    /// </summary>
    internal sealed class EdCapabilities : IEdCapabilities
    {
        public EdCapabilities(IEnumerable<EdDetector> detectors)
        {
            AllowedEnergyRanges = Common(detectors, d => d.EnergyRanges);
            AllowedProcessTimes = Common(detectors, d => d.ProcessTimes);
            AllowedNumberOfChannels = Common(detectors, d => d.ChannelCounts);
        }

        /// <inheritdoc />
        public IReadOnlyList<int> AllowedEnergyRanges { get; }

        /// <inheritdoc />
        public IReadOnlyList<int> AllowedProcessTimes { get; }

        /// <inheritdoc />
        public IReadOnlyList<int> AllowedNumberOfChannels { get; }

        /// <inheritdoc />
        public bool HasHardwareConnection
        {
            // This is re-read on each call, so it follows detectors that appear or vanish after
            // construction.
            get { return EdHardware.Detectors.Count > 0; }
        }

        /// <inheritdoc />
        public TimeSpan MinimumAcquisitionTime { get; } = TimeSpan.FromMilliseconds(10);

        /// <inheritdoc />
        public TimeSpan MaximumAcquisitionTime { get; } = TimeSpan.FromHours(24);

        /// <summary>
        /// Lists what in the settings the hardware cannot do.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>One message per fault; empty if none.</returns>
        public List<string> Check(IEdSettings settings)
        {
            var errors = new List<string>();
            if (!AllowedEnergyRanges.Contains(settings.EnergyRange))
            {
                errors.Add($"The energy range {settings.EnergyRange} keV is not offered.");
            }

            if (!AllowedProcessTimes.Contains(settings.ProcessTime))
            {
                errors.Add($"The process time {settings.ProcessTime} is not offered.");
            }

            if (!AllowedNumberOfChannels.Contains(settings.NumberOfChannels))
            {
                errors.Add($"{settings.NumberOfChannels} channels are not offered.");
            }

            // An enabled key counts only if that detector is currently present: with {A: true, B:
            // false} and only B connected, this adds the error.
            if (!HasHardwareConnection || !settings.IsHardwareEnabled.Any(p => p.Value && EdHardware.Detectors.ContainsKey(p.Key)))
            {
                errors.Add("No ED device is enabled.");
            }

            return errors;
        }

        private static IReadOnlyList<int> Common(IEnumerable<EdDetector> detectors, Func<EdDetector, IEnumerable<int>> values)
        {
            // Aggregate has no seed, so an empty detector list throws here. Ranges {10, 20, 40}
            // and {20, 40} give {20, 40}, in the first detector's order and without duplicates.
            return detectors.Select(values).Aggregate((a, b) => a.Intersect(b)).ToList().AsReadOnly();
        }
    }
}
