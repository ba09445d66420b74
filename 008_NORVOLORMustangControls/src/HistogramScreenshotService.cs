/*
 * Creates a detached Histogram at a fixed pixel size, fills it with the given data, extents,
 * colours and titles, and forces layout twice. It then waits on the dispatcher so that queued work
 * completes before the caller uses the element, for example to take a screenshot.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using log4net;

namespace NORVOLOR.Mustang.Controls
{
    public class HistogramScreenshotService : IHistogramScreenshotService
    {
        public FrameworkElement CreateHistogramForScreenshot(int width,
            int height,
            double minimumXExtent,
            double maximumXExtent, 
            double minimumYExtent,
            double maximumYExtent, 
            Color barFill,
            Color backgroundFill,
            string xAxisLabel, 
            string yAxisLabel,
            IEnumerable<HistogramEntry> data)
        {
            var result = new Histogram();
            // BeginInit and EndInit bracket the sizing and stroke setup. The first measure,
            // arrange and layout pass after EndInit lays out the control before data is assigned.
            result.BeginInit();

            result.AxisTicksStroke = Colors.Black;
            result.AxisTextStroke = Colors.Black;
            result.Width = width;
            result.Height = height;

            result.EndInit();
            result.Measure(new Size(width, height));
            result.Arrange(new Rect(new Size(width, height)));
            result.UpdateLayout();

            // Data, colours, extents and titles are set after that first layout pass. The second
            // pass lays the control out again with them.
            result.HistogramData = data;
            result.BarFill = barFill;
            result.Background = new SolidColorBrush(backgroundFill);

            result.XAxisMin = minimumXExtent;
            result.XAxisMax = maximumXExtent;
            result.YAxisMin = minimumYExtent;
            result.YAxisMax = maximumYExtent;
            result.XAxisTitle = xAxisLabel;
            result.YAxisTitle = yAxisLabel;

            result.Style = null;
            result.Measure(new Size(width, height));
            result.Arrange(new Rect(new Size(width, height)));
            result.UpdateLayout();

            // The empty Background-priority Invoke returns only after the dispatcher has processed
            // queued work of higher priority, such as data binding, layout and render. The data
            // and settings assigned above are therefore applied before the element is returned.
            result.Dispatcher.Invoke(() =>
            {
            }, DispatcherPriority.Background);

            return result;
        }
    }
}
