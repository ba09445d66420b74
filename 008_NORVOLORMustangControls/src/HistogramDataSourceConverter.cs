using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Turns histogram entries into the data source a HistogramSeries draws; each entry maps to
    /// the point at its lower edge and count.
    /// </summary>
    public class HistogramDataSourceConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<HistogramEntry> entries))
            {
                return null;
            }
            var dataSource = new EnumerableDataSource<HistogramEntry>(entries);
            dataSource.SetXYMapping(e => new Point(e.MinX, e.Count));
            return dataSource;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => DependencyProperty.UnsetValue;
    }
}
