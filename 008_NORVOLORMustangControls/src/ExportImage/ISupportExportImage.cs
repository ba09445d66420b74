/*
 * Export contract for an image visual, adding a settings page, current settings, default filename,
 * export kind and original-resolution support.
 */
namespace NORVOLOR.Mustang.Controls.ExportImage
{
  public interface ISupportExportImage : ISupportExportVisual
  {
    IExportImagePropertyPage ConstructPropertyPage();

    ExportImageSettings ExportSettings { get; }

    bool SupportsUseOriginalResolution { get; }

    string DefaultFilename { get; }

    ExportType ExportType { get; }
  }
}
