namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Where a detector's slide is.
    /// </summary>
    public enum DetectorSlidePositionState
    {
        /// <summary>Out of the analysis position.</summary>
        Retracted,

        /// <summary>In the analysis position.</summary>
        Inserted,

        /// <summary>Fully out, at the end of the slide's travel.</summary>
        Full,

        /// <summary>Between positions, while the slide moves.</summary>
        Intermediate
    }
}
