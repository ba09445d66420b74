using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.Linescan
{
    /// <summary>
    /// The user's choices for exporting a linescan as an image.
    /// </summary>
    public sealed class LinescanExportSettings : StoredExportImageSettings
    {
        /// <summary>Gets the settings.</summary>
        public static LinescanExportSettings Default { get; } = (LinescanExportSettings)Synchronized(new LinescanExportSettings());
    }
}
