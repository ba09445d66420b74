using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Renders a graph control to a bitmap of the size of its bounds.
    /// </summary>
    public static class GraphScreenshotHelper
    {
        /// <summary>
        /// Renders the element at 96 dpi into a bitmap of the bounds' size, over the control's
        /// background (white when it has none) or over transparency.
        /// </summary>
        public static BitmapSource CreateScreenshot(FrameworkElement element, Int32Rect bounds, bool withBackground)
        {
            var width = Math.Max(1, bounds.Width);
            var height = Math.Max(1, bounds.Height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                var area = new Rect(0, 0, width, height);
                if (withBackground)
                {
                    context.DrawRectangle((element as Control)?.Background ?? Brushes.White, null, area);
                }
                context.DrawRectangle(new VisualBrush(element) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, area);
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
