/*
 * Converts ReflectorShowType values to integer indexes and back: None 0, Solid 1, EdgeLines 2,
 * CenterLine 3. Any other value maps to 1 or Solid in either direction.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Also a MarkupExtension, so XAML can use it inline, and every such use receives the one
    /// shared instance.
    /// </summary>
    [ValueConversion(typeof(ReflectorShowType), typeof(int))]
    public class ReflectorShowTypeToIntConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return lazyInstance.Value;
        }

        /// <summary>
        /// Created on the first ProvideValue call and reused afterwards.
        /// </summary>
        private static Lazy<ReflectorShowTypeToIntConverter> lazyInstance = new Lazy<ReflectorShowTypeToIntConverter>();

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a ReflectorShowType; null or another type throws.
            var valueParameters = (ReflectorShowType)value;
            switch (valueParameters)
            {
                case ReflectorShowType.None:
                    return 0;
                case ReflectorShowType.Solid:
                    return 1;
                case ReflectorShowType.EdgeLines:
                    return 2;
                case ReflectorShowType.CenterLine:
                    return 3;
                default:
                    return 1;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires an int; null or another type throws.
            switch ((int)value)
            {
                case 0:
                    return ReflectorShowType.None;
                case 1:
                    return ReflectorShowType.Solid;
                case 2:
                    return ReflectorShowType.EdgeLines;
                case 3:
                    return ReflectorShowType.CenterLine;
                default:
                    return ReflectorShowType.Solid;
            }
        }
    }
}
