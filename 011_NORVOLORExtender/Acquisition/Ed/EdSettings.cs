/*
 * Holds the ED hardware settings an acquisition reads: energy range, process time, channel count,
 * timing modes and which devices take part. Device ids come from EdHardware.Detectors at
 * construction; each starts enabled, and the first id enumerated becomes primary. EnableDevice
 * never turns off the last enabled device, and moves the primary role to another enabled device
 * when the primary one is disabled. CopyFrom overwrites every value with those of other settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// ED hardware settings for the instrument's devices, each enabled at first.
    /// </summary>
    internal sealed class EdSettings : IEdSettings
    {
        private readonly Dictionary<EdHardwareId, bool> isHardwareEnabled;
        private EdHardwareId primaryHardwareId;

        public EdSettings()
        {
            // Keys are fixed here and later calls only change their values, so ids outside
            // EdHardware.Detectors stay unknown to the setter, EnableDevice and CopyFrom.
            isHardwareEnabled = EdHardware.Detectors.Keys.ToDictionary(id => id, id => true);
            primaryHardwareId = isHardwareEnabled.Keys.FirstOrDefault();
        }

        /// <inheritdoc />
        public int EnergyRange { get; set; } = 20;

        /// <inheritdoc />
        public int ProcessTime { get; set; } = 3;

        /// <inheritdoc />
        public int NumberOfChannels { get; set; } = 2048;

        /// <inheritdoc />
        public EdAcquireMode AcquisitionMode { get; set; } = EdAcquireMode.LiveTime;

        /// <inheritdoc />
        public EdTimeMode TimeMode { get; set; } = EdTimeMode.LiveTime;

        /// <inheritdoc />
        public TimeSpan AcquisitionTime { get; set; } = TimeSpan.FromSeconds(10);

        /// <inheritdoc />
        public bool AutoEnergyRange { get; set; }

        /// <inheritdoc />
        public bool AutoProcessTime { get; set; }

        /// <inheritdoc />
        public bool AutoNumberOfChannels { get; set; }

        /// <inheritdoc />
        public bool SynchronizationModeSlave { get; set; }

        /// <inheritdoc />
        public EdHardwareId PrimaryHardwareId
        {
            get
            {
                return primaryHardwareId;
            }

            set
            {
                // Only known ids are accepted; a known but disabled device can still be made
                // primary.
                if (value == null || !isHardwareEnabled.ContainsKey(value))
                {
                    throw new InvalidOperationException($"{value} is not an ED device.");
                }

                primaryHardwareId = value;
            }
        }

        /// <inheritdoc />
        public IReadOnlyDictionary<EdHardwareId, bool> IsHardwareEnabled
        {
            get { return isHardwareEnabled; }
        }

        /// <inheritdoc />
        public void EnableDevice(EdHardwareId hardwareId, bool isEnabled)
        {
            if (!isHardwareEnabled.ContainsKey(hardwareId))
            {
                throw new KeyNotFoundException($"{hardwareId} is not an ED device.");
            }

            // Disabling is ignored when no other device is enabled, so the last enabled device
            // stays on. For example, with only A enabled, EnableDevice(A, false) returns with
            // nothing changed.
            if (!isEnabled && !isHardwareEnabled.Any(p => p.Value && p.Key != hardwareId))
            {
                return;
            }

            isHardwareEnabled[hardwareId] = isEnabled;
            if (!isEnabled && hardwareId == primaryHardwareId)
            {
                // First cannot fail here, because the check above proved another device is
                // enabled. For example, with A and B enabled and A primary, disabling A makes B
                // primary.
                primaryHardwareId = isHardwareEnabled.First(p => p.Value).Key;
            }
        }

        /// <inheritdoc />
        public void CopyFrom(IEdSettings other)
        {
            EnergyRange = other.EnergyRange;
            ProcessTime = other.ProcessTime;
            NumberOfChannels = other.NumberOfChannels;
            AcquisitionMode = other.AcquisitionMode;
            TimeMode = other.TimeMode;
            AcquisitionTime = other.AcquisitionTime;
            AutoEnergyRange = other.AutoEnergyRange;
            AutoProcessTime = other.AutoProcessTime;
            AutoNumberOfChannels = other.AutoNumberOfChannels;
            SynchronizationModeSlave = other.SynchronizationModeSlave;
            // Ids unknown here are skipped, and ids missing from the other settings keep their
            // current flag.
            foreach (var pair in other.IsHardwareEnabled.Where(p => isHardwareEnabled.ContainsKey(p.Key)))
            {
                isHardwareEnabled[pair.Key] = pair.Value;
            }

            // This is set on the field, so the setter's check against this device list is not
            // applied.
            primaryHardwareId = other.PrimaryHardwareId;
        }
    }
}
