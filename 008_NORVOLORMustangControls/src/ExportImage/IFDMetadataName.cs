/*
 * Names of TIFF image file directory tags. Their values run from 0 in declaration order and are
 * not the TIFF tag numbers.
 */
namespace NORVOLOR.Mustang.Controls.ExportImage
{
  public enum IFDMetadataName
  {
    ImageWidth,
    ImageLength,
    BitsPerSample,
    Compression,
    PhotometricInterpretation,
    Orientation,
    SamplesPerPixel,
    PlanarConfiguration,
    YCbCrSubSampling,
    YCbCrPositioning,
    XResolution,
    YResolution,
    ResolutionUnit,
    DateTime,
    ImageDescription,
    Make,
    Model,
    Software,
    Artist,
    Copyright,
    ExtraSamples,
    NewSubfileType,
    RowsPerStrip,
    StripByteCounts,
    StripOffsets,
  }
}
