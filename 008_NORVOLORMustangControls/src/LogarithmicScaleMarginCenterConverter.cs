/*
 * Turns a width into a Thickness whose left margin is minus half that width, so an element placed
 * at a point is centred on it; ConvertBack returns null.
 */
namespace NORVOLOR.Mustang.Controls;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public class LogarithmicScaleMarginCenterConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        double width = (double)value;
        return new Thickness(-width / 2.0, 0.0, 0.0, 0.0);
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
