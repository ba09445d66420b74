using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// The user's choices for exporting an image key or its legend as an image.
    /// </summary>
    public sealed class CustomizableImageKeySettings : StoredExportImageSettings
    {
        /// <summary>Gets the settings.</summary>
        public static CustomizableImageKeySettings Default { get; } = (CustomizableImageKeySettings)Synchronized(new CustomizableImageKeySettings());
    }
}
