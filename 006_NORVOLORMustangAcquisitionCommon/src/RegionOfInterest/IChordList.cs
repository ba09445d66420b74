using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.RegionOfInterest
{
    /// <summary>
    /// The chords that make up a region of a 2D raster.
    /// </summary>
    public interface IChordList : IEnumerable<Chord>
    {
        /// <summary>
        /// Gets the number of chords.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the total number of pixels covered by the chords.
        /// </summary>
        int TotalPixels { get; }
    }
}
