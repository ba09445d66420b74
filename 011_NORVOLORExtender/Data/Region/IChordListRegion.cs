namespace NORVOLOR.Extender.Data.Region
{
    /// <summary>
    /// A region made of chords.
    /// </summary>
    public interface IChordListRegion
    {
        /// <summary>
        /// Gets the region's chords.
        /// </summary>
        ChordList ChordList { get; }
    }
}
