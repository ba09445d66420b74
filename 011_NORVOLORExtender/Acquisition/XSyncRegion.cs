using System.Windows;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Region;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// The region of an XSync acquisition's settings.
    /// </summary>
    internal sealed class XSyncRegion : IXSyncRegion
    {
        /// <summary>
        /// Gets the region made last, or null.
        /// </summary>
        public object Region { get; private set; }

        /// <inheritdoc />
        public void CreateChordListRegion(ChordList chordList)
        {
            Region = new ChordListRegion(chordList);
        }

        /// <inheritdoc />
        public void CreateRectangleRegion(Rect region, double pixelSize)
        {
            Region = ScanRegion.Create(region, pixelSize);
        }
    }
}
