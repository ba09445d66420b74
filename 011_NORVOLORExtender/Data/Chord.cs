using System;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// A run of pixels along one line of a raster.
    /// </summary>
    public sealed class Chord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Chord"/> class.
        /// </summary>
        /// <param name="x">The X coordinate of the first pixel.</param>
        /// <param name="y">The line.</param>
        /// <param name="length">The number of pixels, at least one.</param>
        public Chord(int x, int y, int length)
        {
            if (length < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(length), length, "A chord has at least one pixel.");
            }

            X = x;
            Y = y;
            Length = length;
        }

        /// <summary>
        /// Gets the X coordinate of the first pixel.
        /// </summary>
        public int X { get; }

        /// <summary>
        /// Gets the line.
        /// </summary>
        public int Y { get; }

        /// <summary>
        /// Gets the number of pixels.
        /// </summary>
        public int Length { get; }
    }
}
