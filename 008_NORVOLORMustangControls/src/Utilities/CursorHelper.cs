using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Makes mouse cursors from drawn elements.
    /// </summary>
    public static class CursorHelper
    {
        /// <summary>
        /// A cursor showing the element (laid out at its Width and Height) with its hot spot at
        /// (hotSpotX, hotSpotY): the element is rendered to a PNG and wrapped in a .cur file.
        /// </summary>
        public static Cursor CreateCursor(FrameworkElement element, int hotSpotX, int hotSpotY)
        {
            var size = new Size(element.Width, element.Height);
            element.Measure(size);
            element.Arrange(new Rect(size));
            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);

            var png = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);

            return new Cursor(new MemoryStream(CreateCursorFile(png.ToArray(), bitmap.PixelWidth, bitmap.PixelHeight, hotSpotX, hotSpotY)));
        }

        /// <summary>
        /// A .cur file of one image: the ICONDIR header (type 2, a cursor), one ICONDIRENTRY whose
        /// two "planes/bit count" words hold the hot spot, then the PNG image.
        /// </summary>
        internal static byte[] CreateCursorFile(byte[] png, int width, int height, int hotSpotX, int hotSpotY)
        {
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)(width >= 256 ? 0 : width));
            writer.Write((byte)(height >= 256 ? 0 : height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)hotSpotX);
            writer.Write((short)hotSpotY);
            writer.Write(png.Length);
            writer.Write(6 + 16);
            writer.Write(png);
            writer.Flush();
            return file.ToArray();
        }
    }
}
