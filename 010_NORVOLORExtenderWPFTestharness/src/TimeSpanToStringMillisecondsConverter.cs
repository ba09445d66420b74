using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NORVOLOR.Extender.WPF.Testharness
{
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanToStringMillisecondsConverter : IValueConverter
    {
        /// <summary>
        /// Gives total milliseconds with any fraction, in the binding culture. For example, 1.5
        /// seconds gives "1500".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                TimeSpan ts = (TimeSpan)value;
                return ts.TotalMilliseconds.ToString(culture);
            }
            catch
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // double.Parse takes whole or fractional milliseconds in the binding culture;
                // empty, null or unparsable text is rejected as a conversion error.
                return TimeSpan.FromMilliseconds(double.Parse((string)value, culture));
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
