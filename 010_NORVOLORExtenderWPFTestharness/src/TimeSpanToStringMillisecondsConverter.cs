using System;
using System.Globalization;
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
                // int.Parse takes whole numbers only, so "12.5", empty or null text yields
                // TimeSpan.Zero.
                return TimeSpan.FromMilliseconds(int.Parse((string)value, culture));
            }
            catch
            {
                return TimeSpan.Zero;
            }
        }
    }
}
