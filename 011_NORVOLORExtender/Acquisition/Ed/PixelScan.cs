using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// Counts a chord of pixels with the beam: at each pixel every device counts into its
    /// segment of the map, and all into the sum spectrum; the chord takes its real time.
    /// </summary>
    internal static class PixelScan
    {
        /// <summary>
        /// Scans a chord.
        /// </summary>
        /// <param name="chord">The pixels.</param>
        /// <param name="positions">The beam positions of a pixel (fractions of the field width), sharing its dwell.</param>
        /// <param name="dwellSeconds">Each pixel's dwell, in clock time.</param>
        /// <param name="segments">The devices, by the map segment each fills.</param>
        /// <param name="map">The map.</param>
        /// <param name="spectrum">The sum spectrum, or null.</param>
        /// <param name="stop">Signalled to stop; null when the scan's own timing paces the chords.</param>
        /// <returns>false if stopped.</returns>
        public static bool Scan(Chord chord, Func<int, int, IList<Tuple<double, double>>> positions, double dwellSeconds, Dictionary<EdDeviceSegment, EdDetector> segments, EdMap map, EdSpectrum spectrum, WaitHandle stop)
        {
            Microscope microscope = Hardware.Microscope;
            var all = new List<short>();
            double real = 0, live = 0;
            for (int x = chord.X; x < chord.X + chord.Length; x++)
            {
                var points = positions(x, chord.Y);
                foreach (var point in points)
                {
                    microscope.BeamX = point.Item1;
                    microscope.BeamY = point.Item2;
                    foreach (var segment in segments)
                    {
                        double pointLive;
                        short[] events = segment.Value.Collect(dwellSeconds / points.Count, out pointLive);
                        map.AddPixel(x, chord.Y, events, dwellSeconds / points.Count, pointLive);
                        all.AddRange(events);
                        live += pointLive / segments.Count;
                    }
                }

                real += dwellSeconds;
            }

            spectrum?.Add(all, real, live);
            foreach (EdDeviceSegment segment in segments.Keys)
            {
                map.OnDataChanged(chord, segment);
            }

            return stop == null || !stop.WaitOne(TimeSpan.FromSeconds(real));
        }

        /// <summary>
        /// Gets the beam position at a pixel's centre.
        /// </summary>
        public static IList<Tuple<double, double>> Centre(int x, int y, double pixelSize)
        {
            return new[] { Tuple.Create((x + 0.5) * pixelSize, (y + 0.5) * pixelSize) };
        }

        /// <summary>
        /// Gets a pixel's dwell in clock time: in live time modes, long enough for the devices'
        /// mean live time to reach the acquisition time.
        /// </summary>
        public static double Dwell(IEdSettings settings, IEnumerable<EdDetector> detectors)
        {
            double seconds = settings.AcquisitionTime.TotalSeconds;
            return settings.TimeMode == EdTimeMode.LiveTime ? seconds / detectors.Average(d => d.LiveFraction) : seconds;
        }

        /// <summary>
        /// Claims and configures the enabled devices and makes the map's segments.
        /// </summary>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        public static Dictionary<EdDeviceSegment, EdDetector> Claim(IEdSettings settings)
        {
            EdHardware.Claim();
            try
            {
                return EdHardware.Configure(settings).ToDictionary(d => new EdDeviceSegment());
            }
            catch
            {
                EdHardware.Release();
                throw;
            }
        }
    }
}
