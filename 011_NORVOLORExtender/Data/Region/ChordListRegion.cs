namespace NORVOLOR.Extender.Data.Region
{
    /// <summary>
    /// A region made of chords.
    /// </summary>
    internal sealed class ChordListRegion : IChordListRegion
    {
        public ChordListRegion(ChordList chordList)
        {
            ChordList = chordList;
        }

        /// <inheritdoc />
        public ChordList ChordList { get; }
    }
}
