using System.Windows;
using NORVOLOR.Extender.Data;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// The region an XSync acquisition scans.
    /// </summary>
    public interface IXSyncRegion
    {
        /// <summary>
        /// Makes the region the pixels of a chord list.
        /// </summary>
        /// <param name="chordList">The chords to scan, in order.</param>
        void CreateChordListRegion(ChordList chordList);

        /// <summary>
        /// Makes the region a rectangle of the field, line by line.
        /// </summary>
        /// <param name="region">The rectangle, in fractions of the field width.</param>
        /// <param name="pixelSize">The pixel size, as a fraction of the field width.</param>
        void CreateRectangleRegion(Rect region, double pixelSize);
    }
}
