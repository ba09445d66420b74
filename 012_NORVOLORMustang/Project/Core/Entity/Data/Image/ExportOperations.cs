using System.IO;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Project.Core.Entity.Data.Image
{
    /// <summary>
    /// The file formats an image is exported in.
    /// </summary>
    public enum ImageFileFormat
    {
        Bmp,
        Gif,
        Jpeg,
        Png,
        Tiff,
    }

    /// <summary>
    /// Exports an image as it is displayed.
    /// </summary>
    public static class ExportOperations
    {
        /// <summary>Writes the displayed image to the stream in the format.</summary>
        public static void SaveImageAs(IImageCorrection image, ImageFileFormat format, Stream stream)
        {
            BitmapEncoder encoder;
            switch (format)
            {
                case ImageFileFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFileFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case ImageFileFormat.Jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFileFormat.Tiff:
                    encoder = new TiffBitmapEncoder();
                    break;
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image.Bitmap));
            encoder.Save(stream);
        }

        /// <summary>Puts the displayed image on the clipboard.</summary>
        public static void CopyImageToClipboard(IImageCorrection image)
        {
            ClipboardHelper.TrySetImage((BitmapSource)image.Bitmap);
        }
    }
}
