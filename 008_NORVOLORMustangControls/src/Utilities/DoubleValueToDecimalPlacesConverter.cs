/*
 * Chooses a number format for a double rather than formatting the number itself: larger values get
 * fewer decimal places. Values under 0.1 get three places, under 1 two, under 10 one, and anything
 * else none. Without a converter parameter the result is a standard format string such as "f2".
 * Any non-null parameter, whatever its value, yields just the digit, such as "2". One lazily
 * created instance is shared by every XAML use through ProvideValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Provide the number of decimal places to use for a given double value
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueToDecimalPlacesConverter : MarkupExtension, IValueConverter
    {
        // a lazily created static instance of this converter
        private static Lazy<DoubleValueToDecimalPlacesConverter> lazyInstance;

        static DoubleValueToDecimalPlacesConverter()
        {
            // The instance is built with the parameterless constructor the first time ProvideValue
            // reads it.
            lazyInstance = new Lazy<DoubleValueToDecimalPlacesConverter>();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // default is output with the letter "f", otherwise just the number of decimal places
            var includeLettersInStringFormat = false;
            if (parameter != null)
            {
                includeLettersInStringFormat = true;
            }

            // let's cast the value
            var doubleValue = 0.0;
            // Anything that is not a double, including null or a boxed int, is treated as 0.0 and
            // so gets three places.
            if (value is double)
            {
                doubleValue = (double)value;
            }
            // Negative values also land here. NaN fails every comparison and ends in the last
            // branch with no decimals; 0.5 gives "f2" and 12.3 gives "f0".
            if (doubleValue < 0.1)
            {
                if (!includeLettersInStringFormat)
                {
                    return "f3";
                }
                else
                {
                    return "3";
                }
            }
            else if (doubleValue < 1)
            {
                if (!includeLettersInStringFormat)
                {
                    return "f2";
                }
                else
                {
                    return "2";
                }
            }
            else if (doubleValue < 10)
            {
                if (!includeLettersInStringFormat)
                {
                    return "f1";
                }
                else
                {
                    return "1";
                }
            }
            else
            {
                if (!includeLettersInStringFormat)
                {
                    return "f0";
                }
                else
                {
                    return "0";
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new System.NotSupportedException();
        }

        #endregion
    }
}
