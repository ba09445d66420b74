using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// A value converter to do the display formatting for our double values all over the UI.
    /// Makes everything nice and consistent.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueToDisplayDoubleValueConverter : MarkupExtension, IValueConverter
    {
        // a lazily created static instance of this converter
        private static Lazy<DoubleValueToDisplayDoubleValueConverter> lazyInstance = new Lazy<DoubleValueToDisplayDoubleValueConverter>();

        public static DoubleValueToDisplayDoubleValueConverter Default
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        /// <summary>
        /// XAML uses get the same shared instance that Default returns.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        #region Value Converter Methods - IValueConverter

        /// <summary>
        /// This method converts a raw double value given as a value of object into a formatted double value with zero to three decimal
        /// places, where the formatting of the decimal places is determined by the magnitude of the number, and with a threshold
        /// given as a parameter of object for switching to no decimal places at all.
        /// </summary>
        /// <param name="value">A double value to convert into a nicely formatted double value</param>
        /// <param name="targetType">Not applicable</param>
        /// <param name="parameter"> Either null (default to 10 as the threshold for showing zero decimal
        /// places) or a string that represents the threshold for zero decimal places.</param>
        /// <param name="culture">Not applicable</param>
        /// <returns>A string value that represents a given number, formatted for use as a label in the software package.</returns>
        /// <remarks>This allows our numbers to be nicely and consistently displayed by varying the number of decimal places based upon
        /// the magnitude of the number.</remarks>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // first, set default threshold for showing decimal points at complete
            var threshold = 10.0;

            // see if we have a valid number to use for the threshold
            if (parameter != null)
            {
                double potentialThreshold;
                // The parameter must be a string; another non-null type throws an invalid cast
                // exception here. Text that does not parse leaves the threshold at 10.
                if (double.TryParse((string)parameter, out potentialThreshold))
                {
                    threshold = potentialThreshold;
                }
                else
                {
                    threshold = 10.0;
                }
            }

            // let's cast the value
            var doubleValue = 0.0;
            // A value that is not a double, including null, is formatted as 0 with three decimals.
            if (value is double)
            {
                doubleValue = (double)value;
            }

            // With the default threshold of 10: 12.34 shows as "12", 5.67 as "5.7", 0.5 as "0.50"
            // and 0.05 as "0.050". Each bound is exclusive, so exactly 10 shows one decimal.
            if (doubleValue > threshold)
            {
                var result = doubleValue.ToString("f0", System.Globalization.CultureInfo.CurrentCulture);

                return result;
            }
            else if (doubleValue > threshold / 10.0)
            {
                var result = doubleValue.ToString("f1", System.Globalization.CultureInfo.CurrentCulture);

                return result;
            }
            else if (doubleValue > threshold / 100.0)
            {
                var result = doubleValue.ToString("f2", System.Globalization.CultureInfo.CurrentCulture);

                return result;
            }
            else
            {
                var result = doubleValue.ToString("f3", System.Globalization.CultureInfo.CurrentCulture);

                return result;
            }
        }

        /// <summary>
        /// This method is needed to complete the IValueConverter implementation, but we cannot do a "convert back", so we do nothing here.
        /// </summary>
        /// <param name="value">Not applicable</param>
        /// <param name="targetType">Not applicable</param>
        /// <param name="parameter">Not applicable</param>
        /// <param name="culture">Not applicable</param>
        /// <returns>Not applicable</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }

        #endregion
    }
}
