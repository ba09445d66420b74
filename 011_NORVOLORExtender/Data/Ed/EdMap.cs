using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Region;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED map filled by an acquisition: the events of each pixel, per device segment.
    /// </summary>
    internal sealed class EdMap : IEdMap, IEdAcquirer, IEdSpectrumExtraction
    {
        private readonly object syncLock = new object();
        private readonly List<EdDeviceSegment> segments;
        private readonly double zeroChannelValue;
        private Dictionary<int, Pixel> pixels = new Dictionary<int, Pixel>();

        public EdMap(IChordListRegion region, int numberOfChannels, IEnumerable<EdDeviceSegment> segments, double zeroChannelValue)
        {
            Region = region;
            Width = region.ChordList.Max(c => c.X + c.Length);
            PixelSize = region.ChordList.PixelSize;
            NumberOfChannels = numberOfChannels;
            this.segments = segments.ToList();
            this.zeroChannelValue = zeroChannelValue;
        }

        /// <inheritdoc />
        public event EventHandler<SpatialDataChangedEventArgs> DataChanged;

        /// <inheritdoc />
        public Guid Id { get; } = Guid.NewGuid();

        /// <inheritdoc />
        public int Width { get; }

        /// <inheritdoc />
        public double PixelSize { get; }

        /// <inheritdoc />
        public int NumberOfChannels { get; }

        /// <inheritdoc />
        public object Region { get; }

        /// <inheritdoc />
        public IEnumerable<EdDeviceSegment> SegmentIds
        {
            get { return segments; }
        }

        /// <summary>
        /// Adds a segment's events at a pixel.
        /// </summary>
        public void AddPixel(int x, int y, short[] events, double realSeconds, double liveSeconds)
        {
            lock (syncLock)
            {
                if (pixels == null)
                {
                    return;
                }

                Pixel pixel;
                if (!pixels.TryGetValue(y * Width + x, out pixel))
                {
                    pixels[y * Width + x] = pixel = new Pixel();
                }

                pixel.Events.AddRange(events);
                pixel.RealTime += realSeconds;
                pixel.LiveTime += liveSeconds;
            }
        }

        /// <summary>
        /// Tells that a segment's data for a chord have arrived.
        /// </summary>
        public void OnDataChanged(Chord chord, EdDeviceSegment segment)
        {
            DataChanged?.Invoke(this, new SpatialDataChangedEventArgs(new Int32Rect(chord.X, chord.Y, chord.Length, 1), new[] { segment }));
        }

        /// <inheritdoc />
        public IEnumerable<PixelSpectrum> GetCorrectedPixelSpectra(ChordList chords)
        {
            var spectra = new List<PixelSpectrum>();
            lock (syncLock)
            {
                if (pixels == null)
                {
                    throw new ObjectDisposedException(nameof(EdMap));
                }

                foreach (Chord chord in chords)
                {
                    for (int x = chord.X; x < chord.X + chord.Length; x++)
                    {
                        var channels = new int[NumberOfChannels];
                        Pixel pixel;
                        pixels.TryGetValue(chord.Y * Width + x, out pixel);
                        pixel = pixel ?? new Pixel();
                        EdHardware.Bin(pixel.Events, channels);
                        spectra.Add(new PixelSpectrum(x, chord.Y, channels, pixel.LiveTime / segments.Count, pixel.RealTime / segments.Count, zeroChannelValue));
                    }
                }
            }

            return spectra;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (syncLock)
            {
                pixels = null;
            }
        }

        private sealed class Pixel
        {
            public readonly List<short> Events = new List<short>();
            public double RealTime;
            public double LiveTime;
        }
    }
}
