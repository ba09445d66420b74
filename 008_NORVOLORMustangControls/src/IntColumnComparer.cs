using System;

namespace NORVOLOR.Mustang.Controls
{
	// ReSharper disable RedundantNameQualifier
	public class IntColumnComparer : ColumnComparer<int>
	// ReSharper restore RedundantNameQualifier
	{
		/// <summary>
		/// Initialise the comparer with it's column identifier
		/// </summary>
		/// <param name="columnId">The identifier for which column this comparer should be used</param>
		public IntColumnComparer(string columnId) 
			: base(columnId)
		{ }

		/// <summary>
		/// CompareTo avoids the overflow that x - y would cause near int.MinValue and int.MaxValue.
		/// </summary>
		protected override int OnCompare(int x, int y)
		{
			return x.CompareTo(y);
		}
	}
}
