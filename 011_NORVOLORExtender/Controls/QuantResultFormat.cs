namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// How a spectrum viewer names the element of each quant result.
    /// </summary>
    public enum QuantResultFormat
    {
        /// <summary>By its symbol, e.g. "Fe".</summary>
        Symbol,

        /// <summary>By its name, e.g. "Iron".</summary>
        Name
    }
}
