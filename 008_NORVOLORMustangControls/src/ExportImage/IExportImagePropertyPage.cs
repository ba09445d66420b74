/*
 * A settings page that exchanges values with an ExportImageSettings object.
 */
namespace NORVOLOR.Mustang.Controls.ExportImage
{
  public interface IExportImagePropertyPage
  {
    void GetSettings(ExportImageSettings exportSettings);

    void ApplySettings(ExportImageSettings exportSettings);
  }
}
