/*
 * Converts a bound IEnumerable<Point> into a DynamicDataDisplay chart data source. Any other
 * value, null included, yields null. ConvertBack returns UnsetValue, so nothing is written back to
 * the binding source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace NORVOLOR.Mustang.Controls
{
    public class EnumerablePointDataSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var pointData = value as IEnumerable<Point>;
            if (pointData == null)
                return null;

            return GetStandardXYMappingDataSource(pointData);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        public static EnumerableDataSource<Point> GetStandardXYMappingDataSource(IEnumerable<Point> pointData)
        {
            var ds = new EnumerableDataSource<Point>(pointData);

            // Identity mapping: each point supplies its own coordinates, so (3, 7) plots at x = 3,
            // y = 7.
            ds.SetXYMapping(xy => xy);

            return ds;
        }
    }
}
