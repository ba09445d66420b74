using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// Records which pixels each segment of a map has delivered, and hands on, in pixel order,
    /// the chords that every segment has delivered. Each segment delivers its pixels in scan
    /// order, row by row, so its progress is the pixel index it has reached.
    /// </summary>
    internal class PixelTracker
    {
        /// <summary>
        /// The pixel index each segment has delivered up to (exclusive).
        /// </summary>
        private readonly Dictionary<EdDeviceSegment, int> delivered;

        /// <summary>
        /// The width of the map (in pixels)
        /// </summary>
        private readonly int width;

        /// <summary>
        /// The pixel index handed on up to (exclusive).
        /// </summary>
        private int handedOn;

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelTracker"/> class.
        /// </summary>
        /// <param name="segmentIds">The segments that deliver the map.</param>
        /// <param name="width">The width of the map in pixels.</param>
        public PixelTracker(IEnumerable<EdDeviceSegment> segmentIds, int width)
        {
            delivered = segmentIds.ToDictionary(s => s, s => 0);
            this.width = width;
        }

        /// <summary>
        /// Records that a segment has delivered a chord.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="chord">The chord delivered.</param>
        public void Add(EdDeviceSegment segment, Chord chord)
        {
            int end = chord.Y * width + chord.X + chord.Length;
            if (end > delivered[segment])
            {
                delivered[segment] = end;
            }
        }

        /// <summary>
        /// Takes the chords that every segment has delivered since the last call, split at line
        /// ends, in pixel order.
        /// </summary>
        /// <returns>The chords ready to be processed.</returns>
        public IEnumerable<Chord> GetNext()
        {
            var chords = new List<Chord>();
            int ready = delivered.Values.Min();
            while (handedOn < ready)
            {
                int x = handedOn % width;
                int length = System.Math.Min(width - x, ready - handedOn);
                chords.Add(new Chord(x, handedOn / width, length));
                handedOn += length;
            }

            return chords;
        }
    }
}
