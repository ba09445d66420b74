/*
 * Collects an ED acquisition's events pixel by pixel over a chord-list region, then turns them
 * back into per-pixel spectra and blocks of live time. Each device segment calls AddPixel for its
 * pixels, so one pixel builds up the events and times of all segments. Readers divide those times
 * by the segment count. AddPixel raises no event of its own; OnDataChanged announces a chord
 * separately. One lock guards the pixel store and the identified elements. Dispose drops the
 * pixels, after which adds are ignored and reads throw ObjectDisposedException.
 */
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
        private readonly SortedSet<int> identifiedElements = new SortedSet<int>();
        /// <summary>
        /// Sparse store keyed by y * Width + x that holds only pixels that got data; null marks the
        /// disposed state that every other method checks.
        /// </summary>
        private Dictionary<int, Pixel> pixels = new Dictionary<int, Pixel>();

        public EdMap(IChordListRegion region, int numberOfChannels, IEnumerable<EdDeviceSegment> segments, double zeroChannelValue)
        {
            Region = region;
            // The width is the furthest chord end: chords at X 2, length 5 and X 0, length 4 give
            // 7. The height is the highest line plus one, since lines count from 0.
            Width = region.ChordList.Max(c => c.X + c.Length);
            Height = region.ChordList.Max(c => c.Y) + 1;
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

        /// <summary>Gets the height of the region in pixels.</summary>
        public int Height { get; }

        /// <inheritdoc />
        public double PixelSize { get; }

        /// <inheritdoc />
        public string Label { get; set; } = string.Empty;

        /// <summary>Gets the elements identified in the map.</summary>
        public IEnumerable<int> IdentifiedElements
        {
            get { lock (syncLock) { return identifiedElements.ToList(); } }
        }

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
                // After Dispose, data that arrives late is dropped without an error.
                if (pixels == null)
                {
                    return;
                }

                Pixel pixel;
                // The first segment's data creates the pixel, and later segments append to the
                // same entry.
                if (!pixels.TryGetValue(y * Width + x, out pixel))
                {
                    pixels[y * Width + x] = pixel = new Pixel();
                }

                // Times add up over segments: two segments of 0.01 s each leave 0.02 s, which
                // readers divide back to 0.01 s.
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
            // Reports the chord as a rectangle one line high, naming only the segment that
            // delivered.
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
                        // A pixel with no data yet becomes an empty Pixel, so every chord pixel
                        // still yields a spectrum, with zero counts and times.
                        pixels.TryGetValue(chord.Y * Width + x, out pixel);
                        pixel = pixel ?? new Pixel();
                        EdHardware.Bin(pixel.Events, channels);
                        // Counts are the sum of every segment's events, but the times are the mean
                        // over segments.
                        spectra.Add(new PixelSpectrum(x, chord.Y, channels, pixel.LiveTime / segments.Count, pixel.RealTime / segments.Count, zeroChannelValue));
                    }
                }
            }

            return spectra;
        }

        /// <inheritdoc />
        public void GetLiveTimes(int binFactor, float[] liveTimes)
        {
            if (binFactor < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(binFactor), binFactor, "The bin factor must be positive.");
            }

            // Blocks per line, rounded up: a Width of 10 with binFactor 3 gives 4, and the last
            // block covers one column.
            int width = (Width + binFactor - 1) / binFactor;
            Array.Clear(liveTimes, 0, liveTimes.Length);
            lock (syncLock)
            {
                if (pixels == null)
                {
                    throw new ObjectDisposedException(nameof(EdMap));
                }

                foreach (var pixel in pixels)
                {
                    int block = ((pixel.Key / Width / binFactor) * width) + (pixel.Key % Width / binFactor);
                    // Skips pixels whose block falls past the caller's array instead of throwing.
                    if (block < liveTimes.Length)
                    {
                        liveTimes[block] += (float)(pixel.Value.LiveTime / segments.Count);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void SetIdentifiedElements(IEnumerable<int> atomicNumbers, bool isIdentified)
        {
            lock (syncLock)
            {
                if (isIdentified)
                {
                    // The sorted set keeps each atomic number once, so adding one that is present
                    // or removing one that is absent changes nothing.
                    identifiedElements.UnionWith(atomicNumbers);
                }
                else
                {
                    identifiedElements.ExceptWith(atomicNumbers);
                }
            }
        }

        /// <inheritdoc />
        public void ClearIdentifiedElements()
        {
            lock (syncLock)
            {
                identifiedElements.Clear();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (syncLock)
            {
                // Only the pixels are dropped; the identified elements, segments and size stay
                // readable.
                pixels = null;
            }
        }

        /// <summary>
        /// One pixel's data from all segments: raw event values in arrival order, plus summed
        /// times.
        /// </summary>
        private sealed class Pixel
        {
            public readonly List<short> Events = new List<short>();
            public double RealTime;
            public double LiveTime;
        }
    }
}
