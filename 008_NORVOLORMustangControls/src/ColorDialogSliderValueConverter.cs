using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Rounds very small changes in value to clean up small rounding errors.
    /// Bounds the value of the slider to [0,256]
    /// </summary>
    /// <remarks>
    /// The converter is hard-coded to double convert to decimal because the
    /// ColorDialog is hard-coded as a slider with a range of 0-256.
    ///
    /// The slider has a matching hard-coded converter to double.
    /// </remarks>
    [ValueConversion(typeof(double), typeof(decimal))]
    class ColorDialogSliderValueConverter : MarkupExtension, IValueConverter
    {
        // The singleton instance of the converter.
        private static Lazy<ColorDialogSliderValueConverter> lazyInstance = new Lazy<ColorDialogSliderValueConverter>();

        /// <summary>
        /// XAML markup use always gets the same shared instance instead of a new converter each
        /// time.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Avoid null propogation issues.
                return null;
            }

            // Adding 0.5 before the int cast rounds to the nearest whole number for non-negative
            // input. For example, 127.6 becomes 128, while -0.4 truncates to 0.
            int temp = (int)((double)value + 0.5);
            // The result is clamped to the range 0 to 256. It is returned as a boxed int, not the
            // decimal named in the attribute.
            if (temp < 0)
            {
                temp = 0;
            }

            if (temp > 256)
            {
                temp = 256;
            }

            return temp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new System.NotImplementedException();
        }
    }
}
