using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// A value converter to do the negation of a bool value to a bool value.
    /// This is needed in XAML when applying an animation to the IsChecked property of a ToggleButton.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class NegatedBooleanConverter : MarkupExtension, IValueConverter
    {
        // a lazily created static instance of this converter
        private static Lazy<NegatedBooleanConverter> lazyInstance = new Lazy<NegatedBooleanConverter>();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        #region Value Converter Methods - IValueConverter

        /// <summary>
        /// This method negates a given bool value into a bool value.
        /// </summary>
        /// <param name="value">A bool value to convert into a bool value</param>
        /// <param name="targetType">Not applicable</param>
        /// <param name="parameter">Not applicable</param>
        /// <param name="culture">Not applicable</param>
        /// <returns>Bool value that is the negation of the given value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool, including null, becomes null.
            if (value is bool)
            {
                return !(bool)value;
            }

            return null;
        }

        /// <summary>
        /// This method negates a given bool value back into a bool value.
        /// </summary>
        /// <param name="value">A bool value to convert back into a bool value</param>
        /// <param name="targetType">Not applicable</param>
        /// <param name="parameter">Not applicable</param>
        /// <param name="culture">Not applicable</param>
        /// <returns>Bool value that is the negation of the given value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation undoes itself, so converting back negates again.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
