/*
 * Turns a bound numeric value into text with a unit suffix picked by the converter parameter, and
 * supports one-way conversion only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace NORVOLOR.Extender.WPF.Testharness {
	public class DataConverter : IValueConverter {
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			switch(parameter as string) {
				case "outputRateUnit":
					// The boxed value must be an int, so 1500 gives "1500cps".
					int i = (Int32)value;
					return i.ToString(CultureInfo.InvariantCulture) + "cps";
				case "deadTimeUnit":
					double d = (double)value;
					// Invariant culture keeps the decimal point a period whatever the UI culture,
					// so 12.5 gives "12.5%".
					return d.ToString(CultureInfo.InvariantCulture) + "%";
				default:
					// Any other parameter, including null, fails here.
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid argument {0}", parameter));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}

		#endregion
	}
}
