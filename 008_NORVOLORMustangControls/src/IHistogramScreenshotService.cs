/*
 * Builds a histogram element from a pixel size, axis extents, bar and background colours, axis
 * labels and entries, for capture as a screenshot.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
  public interface IHistogramScreenshotService
  {
    FrameworkElement CreateHistogramForScreenshot(
    int width,
    int height,
    double minimumXExtent,
    double maximumXExtent,
    double minimumYExtent,
    double maximumYExtent,
    Color barFill,
    Color backgroundFill,
    string xAxisLabel,
    string yAxisLabel,
    IEnumerable<HistogramEntry> data);
  }
}
