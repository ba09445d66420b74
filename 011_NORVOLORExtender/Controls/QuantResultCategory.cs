namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// Which value of each quant result a spectrum viewer shows.
    /// </summary>
    public enum QuantResultCategory
    {
        /// <summary>The weight percent.</summary>
        WeightPercent,

        /// <summary>The atomic percent.</summary>
        AtomicPercent
    }
}
