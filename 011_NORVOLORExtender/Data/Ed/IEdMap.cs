using System;
using System.Collections.Generic;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED map: a spectrum for each pixel of a region.
    /// </summary>
    public interface IEdMap : IDisposable
    {
        /// <summary>Raised when pixels have received data.</summary>
        event EventHandler<SpatialDataChangedEventArgs> DataChanged;

        /// <summary>Gets the map's id.</summary>
        Guid Id { get; }

        /// <summary>Gets the width of the region in pixels.</summary>
        int Width { get; }

        /// <summary>Gets the pixel size, as a fraction of the field width.</summary>
        double PixelSize { get; }

        /// <summary>Gets the number of channels of each pixel's spectrum.</summary>
        int NumberOfChannels { get; }

        /// <summary>Gets the region acquired, such as an <see cref="Region.IChordListRegion"/>.</summary>
        object Region { get; }

        /// <summary>Gets or sets the map's label.</summary>
        string Label { get; set; }

        /// <summary>
        /// Copies each pixel's live time, summed over blocks of pixels.
        /// </summary>
        /// <param name="binFactor">The pixels along each side of a block.</param>
        /// <param name="liveTimes">An array of a value per block, filled line by line.</param>
        void GetLiveTimes(int binFactor, float[] liveTimes);

        /// <summary>
        /// Marks elements as identified in the map, or not; map processing makes their images.
        /// </summary>
        /// <param name="atomicNumbers">The elements.</param>
        /// <param name="isIdentified">Whether they are identified.</param>
        void SetIdentifiedElements(IEnumerable<int> atomicNumbers, bool isIdentified);

        /// <summary>
        /// Marks no element as identified.
        /// </summary>
        void ClearIdentifiedElements();
    }
}
