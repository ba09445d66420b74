namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// The visual settings of the <see cref="SpectrumViewer"/>: they are kept in
    /// <see cref="Styles.SpectrumViewerStyle"/>, which each client's settings window edits.
    /// </summary>
    public static class SpectrumViewerVisualSettings
    {
    }
}
