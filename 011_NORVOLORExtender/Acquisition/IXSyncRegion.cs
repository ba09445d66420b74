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
    }
}
