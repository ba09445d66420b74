/*
 * Negates a bool in both directions, so a binding can show and write back the opposite of a bool
 * property.
 */
using System;
using System.Windows.Data;

namespace NORVOLOR.Extender.WPF.Testharness
{
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws when value is null or not a bool.
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
