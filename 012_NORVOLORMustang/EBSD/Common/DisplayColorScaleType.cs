namespace NORVOLOR.Mustang.EBSD.Common
{
    /// <summary>
    /// How values are turned into colours on a map or a pole figure.
    /// </summary>
    public enum DisplayColorScaleType
    {
        /// <summary>Black (low) to white (high).</summary>
        GreyScale,

        /// <summary>A continuous rainbow, blue (low) to red (high).</summary>
        Color,

        /// <summary>The rainbow in ten distinct bands, as contour levels.</summary>
        HSLBands
    }
}
