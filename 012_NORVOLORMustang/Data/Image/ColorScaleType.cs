namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// How a colour bar shows its scale: a continuous gradient, or one band a colour.
    /// </summary>
    public enum ColorScaleType
    {
        Default,
        Discrete,
    }
}
