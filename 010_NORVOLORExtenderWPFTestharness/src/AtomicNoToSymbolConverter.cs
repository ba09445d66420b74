/*
 * Converts a bound atomic number into the name that ElementProperties.GetElementName returns for
 * it, for one-way bindings only.
 */
using NORVOLOR.Extender.Controls;
using NORVOLOR.Extender.Processing;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NORVOLOR.Extender.WPF.Testharness
{
    public class AtomicNoToSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            string ret = string.Empty;
            // A null or non-int value, or a failed lookup, is swallowed here, so the binding shows
            // an empty string instead of throwing.
            try
            {
                ret = ElementProperties.GetElementName((int)value);
            }
            catch
            {

            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
