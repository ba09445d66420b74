using System.Collections;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
	/// <summary>
	/// Generic Comparer for sorting columns: supports ascending and descending sorting.
	/// </summary>
	/// <remarks>
	/// CA1036: This class does not implement >, &lt;, &gt;= and &lt;= because it is not meant to be used outside the grid.
	/// CA1049: This class does not implement +, -, *, / because it is not meant to be used outside the grid.
	/// </remarks>
    public abstract class ColumnComparer<T> : DirectionalComparer<T>, IColumnComparer
    {
	    /// <summary>
	    /// Initialise the comparer with it's column identifier
	    /// </summary>
	    /// <param name="columnId">The identifier for which column this comparer should be used</param>
	    protected ColumnComparer(string columnId)
	    {
		    ColumnId = columnId;
	    }

	    /// <summary>
	    /// Maps between the grid's sort enum and ListSortDirection; any value other than Descending
	    /// counts as Ascending.
	    /// </summary>
	    public DataSortDirection DataSortDirection
	    {
		    get { return SortDirection == ListSortDirection.Descending? DataSortDirection.Descending : DataSortDirection.Ascending; }
		    set { SortDirection = value == DataSortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending; }
	    }
    }
}
