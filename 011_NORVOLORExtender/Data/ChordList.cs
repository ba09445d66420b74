using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// Chords of a raster in the order they are scanned, with the raster's pixel size.
    /// </summary>
    public sealed class ChordList : IEnumerable<Chord>
    {
        private readonly IReadOnlyList<Chord> chords;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChordList"/> class.
        /// </summary>
        /// <param name="chords">The chords, in scan order.</param>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        public ChordList(IEnumerable<Chord> chords, double pixelSize)
        {
            if (!(pixelSize > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(pixelSize), pixelSize, "The pixel size must be positive.");
            }

            this.chords = chords.ToList().AsReadOnly();
            PixelSize = pixelSize;
        }

        /// <summary>
        /// Gets the pixel size, as a fraction of the field width.
        /// </summary>
        public double PixelSize { get; }

        /// <inheritdoc />
        public IEnumerator<Chord> GetEnumerator()
        {
            return chords.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
