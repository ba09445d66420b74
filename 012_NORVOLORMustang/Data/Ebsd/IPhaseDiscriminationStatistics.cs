namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// How well one phase is told apart from the others in an EBSD map; shown row by row by the
    /// phase discrimination hover view.
    /// </summary>
    public interface IPhaseDiscriminationStatistics
    {
        /// <summary>Gets the phase's name.</summary>
        string Phase { get; }
    }
}
