/*
 * Enumerations naming the kind of content exported, the export file type and the bitmap format.
 */
namespace NORVOLOR.Mustang.Controls.ExportImage
{
  public enum ExportType
  {
    Unknown,
    Image,
    EbsdImage,
    Linescan,
    Spectrum,
    MicrosopeImage,
    Polefigure,
    LiveTrace,
    CustomizableImage,
    AFMImage,
  };

  public enum ImageExportType
  {
    None,
    Bmp,
    Png,
    Jpeg,
    Tif,
    RawTif,
    RawCsv,
    RawTsv,
    Tif16Gray,
    RawSmartMap,
    /// <summary>
    /// Explicit values start here, so 10 through 19 belong to no member.
    /// </summary>
    Channel5Cpr = 20,
    Channel5Ctf = 21,
    Channel5Cprx = 22,
    H5Ebsd = 23,
  }

  public enum ExportFormat
  {
    None,
    bmp,
    gif,
    jpeg,
    png,
    tiff,
    wmp
  };
}
