using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The instrument's ED devices under their hardware ids: their capabilities, who holds them,
    /// their settings, and their events turned into spectrum channels.
    /// </summary>
    internal static class EdHardware
    {
        private static int busy;

        /// <summary>
        /// Gets the devices by hardware id.
        /// </summary>
        public static IReadOnlyDictionary<EdHardwareId, EdDetector> Detectors { get; } =
            Hardware.EdDetectors.ToDictionary(d => new EdHardwareId(d.EdDeviceId, d.DetectorDeviceId));

        /// <summary>
        /// Gets what every device offers.
        /// </summary>
        public static EdCapabilities Capabilities { get; } = new EdCapabilities(Hardware.EdDetectors);

        /// <summary>
        /// Takes the devices for one acquisition.
        /// </summary>
        /// <exception cref="AcquisitionStartException">Another acquisition holds them.</exception>
        public static void Claim()
        {
            if (Interlocked.CompareExchange(ref busy, 1, 0) != 0)
            {
                throw new AcquisitionStartException("The ED hardware is in use by another acquisition.");
            }
        }

        /// <summary>
        /// Frees the devices for the next acquisition.
        /// </summary>
        public static void Release()
        {
            Interlocked.Exchange(ref busy, 0);
        }

        /// <summary>
        /// Gets the enabled devices, the primary one first.
        /// </summary>
        public static List<EdDetector> Enabled(IEdSettings settings)
        {
            EdDetector primary = null;
            if (settings.PrimaryHardwareId != null)
            {
                Detectors.TryGetValue(settings.PrimaryHardwareId, out primary);
            }

            return settings.IsHardwareEnabled
                .Where(p => p.Value && Detectors.ContainsKey(p.Key))
                .Select(p => Detectors[p.Key])
                .OrderBy(d => d == primary ? 0 : 1)
                .ToList();
        }

        /// <summary>
        /// Sets the enabled devices' energy range and process time.
        /// </summary>
        /// <returns>The enabled devices, the primary one first.</returns>
        /// <exception cref="AcquisitionStartException">A device refused the settings.</exception>
        public static List<EdDetector> Configure(IEdSettings settings)
        {
            var detectors = Enabled(settings);
            try
            {
                foreach (EdDetector detector in detectors)
                {
                    if (!settings.AutoEnergyRange)
                    {
                        detector.EnergyRange = settings.EnergyRange;
                    }

                    if (!settings.AutoProcessTime)
                    {
                        detector.ProcessTime = settings.ProcessTime;
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                throw new AcquisitionStartException("An ED device refused the settings.", e);
            }

            return detectors;
        }

        /// <summary>
        /// Gets each device's energy scale factor, set by an energy calibration (1 until then).
        /// </summary>
        public static Dictionary<EdHardwareId, double> EnergyScale { get; } = Detectors.Keys.ToDictionary(id => id, id => 1.0);

        /// <summary>
        /// Creates an empty spectrum on the energy scale of the first (primary) device, over the
        /// settings' energy range (the device's own with AutoEnergyRange).
        /// </summary>
        public static EdSpectrum CreateSpectrum(IEdSettings settings, List<EdDetector> detectors)
        {
            int energyRange = settings.AutoEnergyRange ? detectors[0].EnergyRange : settings.EnergyRange;
            double scale;
            lock (EnergyScale)
            {
                scale = EnergyScale[Id(detectors[0])];
            }

            return new EdSpectrum(
                settings.NumberOfChannels,
                scale * ZeroChannelValue(detectors[0], energyRange),
                scale * energyRange / (double)settings.NumberOfChannels);
        }

        /// <summary>
        /// Gets a device's hardware id.
        /// </summary>
        public static EdHardwareId Id(EdDetector detector)
        {
            return Detectors.First(p => p.Value == detector).Key;
        }

        /// <summary>
        /// Gets the energy of channel 0, in keV, from a device's zero (strobe) peak.
        /// </summary>
        public static double ZeroChannelValue(EdDetector detector, int energyRange)
        {
            return -detector.MeasureZeroChannel(1000) * energyRange / EdDetector.ChannelsPerRange;
        }

        /// <summary>
        /// Counts with the devices for a while.
        /// </summary>
        /// <param name="detectors">The devices.</param>
        /// <param name="seconds">The time counted.</param>
        /// <param name="liveSeconds">Receives the devices' mean live time.</param>
        /// <returns>Every device's events.</returns>
        public static List<short> Collect(IList<EdDetector> detectors, double seconds, out double liveSeconds)
        {
            var events = new List<short>();
            liveSeconds = 0;
            foreach (EdDetector detector in detectors)
            {
                double live;
                events.AddRange(detector.Collect(seconds, out live));
                liveSeconds += live / detectors.Count;
            }

            return events;
        }

        /// <summary>
        /// Counts events into spectrum channels spanning the energy range; events above it are
        /// dropped.
        /// </summary>
        public static void Bin(IEnumerable<short> events, int[] channels)
        {
            // Each event is spread over its device channel's width around the channel's energy (by
            // the golden ratio's fractions, the same for the same events), so that spectrum
            // channels narrower than a device channel are not left empty between full ones.
            double position = 0;
            foreach (short e in events)
            {
                position = (position + 0.6180339887498949) % 1;
                int channel = (int)Math.Floor((e + position - 0.5) * channels.Length / EdDetector.ChannelsPerRange);
                if (channel >= 0 && channel < channels.Length)
                {
                    channels[channel]++;
                }
            }
        }
    }
}
