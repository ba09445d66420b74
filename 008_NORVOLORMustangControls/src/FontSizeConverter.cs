using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Converts a font size value (in device independent pixels) to
    /// the value shown in the font size list (in points).
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class FontSizeConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        // The singleton instance of the converter.
        private static Lazy<FontSizeConverter> lazyInstance = new Lazy<FontSizeConverter>();

        /// <summary>
        /// Returns one shared converter for every XAML use.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Avoid null propagation issues.
                return null;
            }

            // Converts device independent pixels to points at 96 per inch, where 1 DIP equals 0.75
            // pt. For example, 16 DIP becomes 12 pt.
            double fsize = (double)value * 0.75;
            // The value is rounded to the nearest whole point and formatted with the invariant
            // culture, so list entries match regardless of locale.
            return ((Int32)(fsize + 0.5)).ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
