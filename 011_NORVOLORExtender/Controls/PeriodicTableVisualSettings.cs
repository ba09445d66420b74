namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// The visual settings of the <see cref="PeriodicTableControl"/>: they are kept in
    /// <see cref="Styles.PeriodicTableStyle"/>, which each client's settings window edits.
    /// </summary>
    public static class PeriodicTableVisualSettings
    {
    }
}
