using System;
using System.Collections;

namespace NORVOLOR.Mustang.Controls
{
	/// <summary>
	/// Generic Comparer for sorting columns: supports ascending and descending sorting of strings.
	/// </summary>
	/// <remarks>
	/// CA1036: This class does not implement >, &lt;, &gt;= and &lt;= because it is not meant to be used outside the grid.
	/// CA1049: This class does not implement +, -, *, / because it is not meant to be used outside the grid.
	/// </remarks>
    public class StringColumnComparer : ColumnComparer<string>
    {
	    /// <summary>
	    /// Ordinal comparison is culture-independent and case-sensitive; for example, "Z" sorts
	    /// before "a".
	    /// </summary>
	    private readonly StringComparer comparer = StringComparer.Ordinal;

	    /// <summary>
		/// Initialise the comparer with it's column identifier
		/// </summary>
		/// <param name="columnId">The identifier for which column this comparer should be used</param>
		public StringColumnComparer(string columnId) 
			: base(columnId)
		{ }

		protected override int OnCompare(string x, string y)
		{
			// StringComparer treats null as less than any string, so null cells sort first in
			// ascending order.
			return comparer.Compare(x, y);
		}
    }
}
