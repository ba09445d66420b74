/*
 * Turns the current image's pixel values into an 8-bit grey bitmap and draws it, scaled to fit,
 * with an optional header, scale bar and colour bar. Setting DisplayImage calls Refresh, which
 * reads every pixel, records the lowest and highest values and rebuilds the bitmap. OnRender reads
 * only the bitmap and those two values. A one-second timer re-runs Refresh while the image is an
 * electron image.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NORVOLOR.Extender.Controls.Styles;
using NORVOLOR.Extender.Data.Image;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// Shows an electron image or an ED map image in grey levels from its lowest to its highest
    /// value, with its label as header, a scale bar and a colour bar. An image being acquired is
    /// redrawn every second. Colours and fonts come from <see cref="ImageViewerStyle"/>.
    /// </summary>
    public class ImageViewer : Control
    {
        /// <summary>
        /// Started only while the shown image is an IElectronImage, so ED map images are read once
        /// per assignment.
        /// </summary>
        private readonly DispatcherTimer refreshTimer;
        private IImageCorrection displayImage;
        /// <summary>
        /// Null means there is nothing to draw besides the background.
        /// </summary>
        private BitmapSource bitmap;
        /// <summary>
        /// The lowest and highest values of the last refresh; the colour bar labels them.
        /// </summary>
        private double minimum;
        private double maximum;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageViewer"/> class.
        /// </summary>
        public ImageViewer()
        {
            // Tick is raised on the dispatcher thread, so Refresh can replace the bitmap and call
            // InvalidateVisual directly.
            refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            refreshTimer.Tick += (s, e) => Refresh();
        }

        /// <summary>
        /// Gets or sets the image shown.
        /// </summary>
        public IImageCorrection DisplayImage
        {
            get
            {
                return displayImage;
            }

            set
            {
                displayImage = value;
                // Refresh runs first, so assigning null clears the bitmap; null is not an
                // IElectronImage, so the timer also stops.
                Refresh();
                if (displayImage is IElectronImage)
                {
                    refreshTimer.Start();
                }
                else
                {
                    refreshTimer.Stop();
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the image's label is shown above it.</summary>
        public bool IsHeaderVisible { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether the scale bar is shown.</summary>
        public bool IsScaleBarVisible { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether the colour bar is shown.</summary>
        public bool IsColourBarVisible { get; set; }

        /// <summary>
        /// Draws the viewer.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var foreground = new SolidColorBrush(ImageViewerStyle.ForegroundColor);
            var typeface = new Typeface(ImageViewerStyle.HeaderFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            // The background is painted before the bitmap check, so an empty viewer still shows a
            // plain fill.
            drawingContext.DrawRectangle(new SolidColorBrush(ImageViewerStyle.BackgroundColor), null, new Rect(RenderSize));
            if (bitmap == null)
            {
                return;
            }

            double header = IsHeaderVisible ? ImageViewerStyle.HeaderFontSize * 1.5 : 0;
            double colourBar = IsColourBarVisible ? 40 : 0;
            // This is the largest factor that fits both free width and free height. For example,
            // with a 400×300 area, a colour bar, no header and a 180×100 image, the zoom is
            // min(360/180, 300/100) = 2. Reserved space larger than the control gives zero or
            // less, and nothing more is drawn.
            double zoom = Math.Min((RenderSize.Width - colourBar) / bitmap.PixelWidth, (RenderSize.Height - header) / bitmap.PixelHeight);
            if (zoom <= 0)
            {
                return;
            }

            var area = new Rect(0, header, bitmap.PixelWidth * zoom, bitmap.PixelHeight * zoom);
            drawingContext.DrawImage(bitmap, area);
            if (IsHeaderVisible)
            {
                // The label is taken from either image interface, or left empty otherwise.
                string label = (displayImage as IElectronImage)?.Label ?? (displayImage as IEdMapImage)?.Label ?? string.Empty;
                drawingContext.DrawText(new FormattedText(label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, ImageViewerStyle.HeaderFontSize, foreground), new Point(2, 0));
            }

            if (IsScaleBarVisible)
            {
                // The bar spans a quarter of the image width, at least 1 pixel. A 180-pixel image
                // gets 45 px, drawn 90 units long at zoom 2.
                int pixels = Math.Max(1, bitmap.PixelWidth / 4);
                var bar = new Rect(area.Left + 8, area.Bottom - 12, pixels * zoom, 4);
                drawingContext.DrawRectangle(foreground, null, bar);
                var text = new FormattedText(pixels.ToString(CultureInfo.CurrentCulture) + " px", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, ImageViewerStyle.ScaleBarFontSize, foreground);
                drawingContext.DrawText(text, new Point(bar.Left, bar.Top - text.Height));
            }

            if (IsColourBarVisible)
            {
                var bar = new Rect(area.Right + 8, area.Top, 12, area.Height);
                drawingContext.DrawRectangle(new LinearGradientBrush(Colors.White, Colors.Black, 90), null, bar);
                // The maximum is written at the top and the minimum at the bottom, raised by one
                // font size so it stays beside the bar.
                foreach (var value in new[] { new { Value = maximum, Y = bar.Top }, new { Value = minimum, Y = bar.Bottom - ImageViewerStyle.ScaleBarFontSize } })
                {
                    drawingContext.DrawText(new FormattedText(value.Value.ToString("G3", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        typeface, ImageViewerStyle.ScaleBarFontSize, foreground), new Point(bar.Left, value.Y));
                }
            }
        }

        private void Refresh()
        {
            bitmap = null;
            // A zero width or height leaves the bitmap null.
            if (displayImage != null && displayImage.Width > 0 && displayImage.Height > 0)
            {
                int width = displayImage.Width;
                int height = displayImage.Height;
                // Values are row-major: index i is y × width + x.
                var values = new double[width * height];
                var map = displayImage as IEdMapImage;
                if (map != null)
                {
                    var data = new float[values.Length];
                    map.GetData(data);
                    values = data.Select(v => (double)v).ToArray();
                }
                else
                {
                    // Any image that is not an ED map is read one pixel at a time. With width 4, i
                    // = 9 reads (1, 2).
                    var image = (IElectronImage)displayImage;
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = image.GetData(new System.Drawing.Point(i % width, i / width));
                    }
                }

                minimum = values.Min();
                maximum = values.Max();
                // A flat image would divide by zero, so its range becomes 1 and every pixel maps
                // to 0.
                double range = maximum > minimum ? maximum - minimum : 1;
                // Values are mapped linearly and truncated. With min 10 and max 110, the value 60
                // gives 255 × 50 / 100 = 127.5, stored as 127.
                byte[] grey = values.Select(v => (byte)(255 * (v - minimum) / range)).ToArray();
                // Gray8 uses one byte per pixel, so the stride equals the width.
                bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Gray8, null, grey, width);
            }

            // This runs even when no bitmap was built, so the previous image disappears.
            InvalidateVisual();
        }
    }
}
