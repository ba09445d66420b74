using System.Configuration;
using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// The user's choices for exporting a spectrum as an image.
    /// </summary>
    public sealed class SpectrumExportSettings : StoredExportImageSettings
    {
        /// <summary>Gets the settings.</summary>
        public static SpectrumExportSettings Default { get; } = (SpectrumExportSettings)Synchronized(new SpectrumExportSettings());
    }

    /// <summary>
    /// The spectrum page of the export dialog; a spectrum has no choices beyond the common ones.
    /// </summary>
    public class SpectrumExportProperties : System.Windows.Controls.UserControl, IExportImagePropertyPage
    {
        /// <summary>Initializes the page for the viewer being exported.</summary>
        public SpectrumExportProperties(SpectrumViewer viewer)
        {
            DataContext = this;
        }

        /// <inheritdoc />
        public void GetSettings(ExportImageSettings exportSettings)
        {
        }

        /// <inheritdoc />
        public void ApplySettings(ExportImageSettings exportSettings)
        {
        }
    }
}
