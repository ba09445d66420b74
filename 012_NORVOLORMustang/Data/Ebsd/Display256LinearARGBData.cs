using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// A Hough image for display: its intensities mapped linearly onto 256 grey levels, from its
    /// lowest (black) to its highest (white) value.
    /// </summary>
    public class Display256LinearARGBData : IImageCorrection
    {
        private readonly HoughImage image;

        /// <summary>Initializes the display of a Hough image.</summary>
        public Display256LinearARGBData(HoughImage image)
        {
            this.image = image ?? throw new ArgumentNullException(nameof(image));
            AutoBrightness();
        }

        /// <inheritdoc />
        public IImageData ImageData => image;

        /// <inheritdoc />
        public string Label => "Hough";

        /// <inheritdoc />
        public ImageSource Bitmap { get; private set; }

        /// <inheritdoc />
        public LockingObservableCollection<AnnotationBase> UserAnnotations { get; } = new LockingObservableCollection<AnnotationBase>(Dispatcher.CurrentDispatcher);

        /// <summary>Maps the image's current range of values onto the 256 grey levels.</summary>
        public void AutoBrightness()
        {
            Bitmap = CreateBitmap(image);
        }

        /// <summary>Does nothing: the mapping is linear (gamma 1) by design.</summary>
        public void AutoGamma()
        {
        }

        /// <summary>The grey Bgra32 pixels of the values, lowest black and highest white; a flat image is black.</summary>
        private static int[] ToGreyPixels(float[] values)
        {
            float minimum = values.Length == 0 ? 0f : values.Min();
            float maximum = values.Length == 0 ? 0f : values.Max();
            double scale = maximum > minimum ? 255.0 / (maximum - minimum) : 0.0;
            var pixels = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                int grey = (int)Math.Round((values[i] - minimum) * scale);
                pixels[i] = unchecked((int)0xFF000000) | (grey << 16) | (grey << 8) | grey;
            }
            return pixels;
        }

        private static BitmapSource CreateBitmap(HoughImage image)
        {
            var values = image.Values ?? new float[0];
            if (image.ImageWidth <= 0 || image.ImageHeight <= 0 || values.Length < image.ImageWidth * image.ImageHeight)
            {
                return null;
            }

            var bitmap = BitmapSource.Create(image.ImageWidth, image.ImageHeight, 96, 96, PixelFormats.Bgra32, null,
                ToGreyPixels(values), image.ImageWidth * 4);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
