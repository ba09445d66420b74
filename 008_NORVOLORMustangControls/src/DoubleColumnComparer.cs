using System;
using System.Collections;

namespace NORVOLOR.Mustang.Controls
{
	/// <summary>
	/// Generic Comparer for sorting columns: supports ascending and descending sorting of strings as numeric values.
	/// </summary>
	/// <remarks>
	/// CA1036: This class does not implement >, &lt;, &gt;= and &lt;= because it is not meant to be used outside the grid.
	/// CA1049: This class does not implement +, -, *, / because it is not meant to be used outside the grid.
	/// </remarks>
	// ReSharper disable RedundantNameQualifier
	public class DoubleColumnComparer : ColumnComparer<string>
	// ReSharper restore RedundantNameQualifier
	{
		/// <summary>
		/// Initialise the comparer with it's column identifier
		/// </summary>
		/// <param name="columnId">The identifier for which column this comparer should be used</param>
		public DoubleColumnComparer(string columnId) 
			: base(columnId)
		{ }

		protected override int OnCompare(string x, string y)
		{
			// Text that is null or unparsable counts as 0, so "abc", null and "0" sort together.
			double valX = Parse(x);
			double valY = Parse(y);

			return valX.CompareTo(valY);
		}
		
		private static double Parse(string rawValue)
		{
			double value;
			// TryParse uses the current culture, so "1,5" parses as 1.5 in cultures that use a
			// comma decimal separator.
			return double.TryParse(rawValue ?? "0", out value) ? value : 0;
		}
	}
}
