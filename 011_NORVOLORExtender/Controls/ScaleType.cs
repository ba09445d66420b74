namespace NORVOLOR.Extender.Spectrum
{
    /// <summary>
    /// How a spectrum viewer scales its counts axis.
    /// </summary>
    public enum ScaleType
    {
        /// <summary>Linear counts.</summary>
        Linear,

        /// <summary>Logarithmic counts.</summary>
        Log
    }
}
