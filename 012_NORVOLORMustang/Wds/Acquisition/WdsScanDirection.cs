namespace NORVOLOR.Mustang.Wds.Acquisition
{
    /// <summary>
    /// How a WDS spectrum was made: scanned by the spectrometer, or synthesised from scans.
    /// </summary>
    public enum WdsScanDirection
    {
        /// <summary>Scanned.</summary>
        Analysis,

        /// <summary>Synthesised.</summary>
        Synthesis
    }
}
