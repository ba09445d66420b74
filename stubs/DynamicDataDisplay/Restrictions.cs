// Stand-in for DynamicDataDisplay (not served by any registry): viewport restrictions, rules that
// change the rectangle a plotter fits its view to, and the two-value converter base.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// A rule that changes a rectangle the viewport is about to show.
    /// </summary>
    public abstract class ViewportRestriction
    {
        /// <summary>The rectangle to show instead of the proposed one.</summary>
        public abstract DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Converters
{
    /// <summary>
    /// A multi-value converter of two values of known types; other values give Binding.DoNothing.
    /// </summary>
    public abstract class TwoValuesMultiConverter<T1, T2> : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2 && values[0] is T1 value1 && values[1] is T2 value2)
            {
                return ConvertCore(value1, value2, targetType, parameter, culture);
            }
            return Binding.DoNothing;
        }

        /// <summary>Not supported: the values are only read.</summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>Converts the two values.</summary>
        protected abstract object ConvertCore(T1 value1, T2 value2, Type targetType, object parameter, CultureInfo culture);
    }
}
