namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// The file format of an image a control exports.
    /// </summary>
    public enum ExportImageType
    {
        /// <summary>TIFF.</summary>
        Tiff
    }
}
