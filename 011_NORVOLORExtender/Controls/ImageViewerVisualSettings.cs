namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// The visual settings of the <see cref="ImageViewer"/>: they are kept in
    /// <see cref="Styles.ImageViewerStyle"/>, which each client's settings window edits.
    /// </summary>
    public static class ImageViewerVisualSettings
    {
    }
}
