/*
 * WPF binding converter that turns an image layer into display text: its correction label with
 * every "OE" removed, or empty when the correction or label is missing; it is used directly in
 * XAML as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    [System.Windows.Data.ValueConversion(typeof(NORVOLOR.Mustang.Data.Image.IImageLayer), typeof(string))]
    public class ImageLayerToTogglingComboBoxItemNameConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// One shared instance, created on first use, is handed to every XAML usage.
        /// </summary>
        private static System.Lazy<ImageLayerToTogglingComboBoxItemNameConverter> lazyInstance = new System.Lazy<ImageLayerToTogglingComboBoxItemNameConverter>();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is NORVOLOR.Mustang.Data.Image.IImageLayer imageLayer)
            {
                // For example, "OE Gamma" becomes " Gamma", keeping the leading space.
                return imageLayer.ImageCorrection?.Label?.Replace("OE", string.Empty) ?? string.Empty;
            }
            // For any other input, UnsetValue makes the binding fall back to its FallbackValue or
            // default.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
