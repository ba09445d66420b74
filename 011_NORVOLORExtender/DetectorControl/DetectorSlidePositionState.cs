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

        /// <summary>Between positions, while the slide moves or where it was stopped.</summary>
        Intermediate,

        /// <summary>The name the harness gives <see cref="Inserted"/>.</summary>
        FullInserted = Inserted,

        /// <summary>The name the harness gives <see cref="Retracted"/>.</summary>
        FullRetracted = Retracted,

        /// <summary>The name the harness gives <see cref="Intermediate"/>.</summary>
        NoPositionInformation = Intermediate
    }
}
