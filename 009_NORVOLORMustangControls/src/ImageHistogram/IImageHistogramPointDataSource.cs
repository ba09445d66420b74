/*
 * Declares a histogram plot data source that bins image data into points. It listens to an image
 * source through a dispatcher, with optional event throttling, and can recompute its points for
 * overridden minimum and maximum values.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Microsoft.Research.DynamicDataDisplay.DataSources;

using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageHistogram
{
    public interface IImageHistogramPointDataSource : IPointDataSource
    {
        int NumberOfBins { get; set; }

        ReadOnlyCollection<Point> DataPoints { get; }

        TimeSpan ThrottlePeriod { get; set; }

        void StartListening(IImageDataSourceWithStats imageData, IDispatcher dispatcher, bool throttleEvents = true);

        void StopListening();

        void UpdateDataPoints(double overrideMinimum, double overrideMaximum);
    }
}
