using System;
using System.Globalization;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls
{
	// Removes leading and trailing whitespace (such as \r and \n) from string
	// See: http://stackoverflow.com/questions/7717668/database-not-notified-by-change-in-dataset-due-to-carriage-return-and-line-feed
	[ValueConversion(typeof(string), typeof(string))]
	public class StringWhitespaceRemovalConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null stays null. Other values are turned into text with ToString before trimming.
			return value?.ToString().Trim();
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// Trimming is applied again on the way back, so edited text reaches the source without
			// surrounding whitespace.
			return value?.ToString().Trim();
		}
	}
}
