using System;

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
    }
}
