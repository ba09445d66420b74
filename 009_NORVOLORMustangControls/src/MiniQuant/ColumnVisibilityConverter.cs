using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.MiniQuant {
    //XR-29362: created a converter to check visibility of the MiniQuantListView columns. 

    /// <summary>
    /// Converter to bind target datagrid's column visibility to MiniQuantItem property
    /// </summary>
    [ValueConversion(typeof(List<MiniQuantItem>), typeof(Visibility))]
    internal class ColumnVisibilityConverter : MarkupExtension, IValueConverter {
        /// <summary>
        /// One shared instance serves every XAML use; the converter holds no state, so sharing it
        /// across bindings is harmless.
        /// </summary>
        private static Lazy<ColumnVisibilityConverter> lazyInstance = new Lazy<ColumnVisibilityConverter>();

        /// <summary>
        /// Provide value to external xaml code
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return lazyInstance.Value;
        }

        /// <summary>
        /// Convert the list's property value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only a List<MiniQuantItem> is accepted; any other collection type, or null, falls
            // through and collapses the column.
            List<MiniQuantItem> parameterList = value as List<MiniQuantItem>;
            string tableName = parameter as string;
            if(parameterList != null && tableName != null) {
                // The parameter must name a public property of MiniQuantItem exactly; an unknown
                // name gives null here and the lookup below then throws.
                PropertyInfo propertyInfo = typeof(MiniQuantItem).GetProperty(tableName);
                // The property value is cast to string, so only string properties can be named; a
                // non-string property throws on the cast.
                if(parameterList.Where(item => (!string.IsNullOrEmpty((string)propertyInfo.GetValue(item)))).Any()) {
                    return Visibility.Visible;
                }
            }
            // An empty list, or rows whose value is all null or empty, hide the column.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Convert the viceversa
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Visibility cannot be mapped back to a list, so only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
