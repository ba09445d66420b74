using System.Collections;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Base class for performing sorting on a certain column.
    /// </summary>
    /// <typeparam name="T">Type of cell value.</typeparam>
    public abstract class DirectionalComparer<T> : IComparer
    {
        protected abstract int OnCompare(T x, T y);

        /// <summary>
        /// Gets or sets the current direction of sorting.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the Id of the column this comparer is bound to.
        /// </summary>
        public string ColumnId { get; set; }

        /// <summary>
        /// Both items must be IDataRow and the value under ColumnId must cast to T, otherwise this
        /// throws. A null row throws too.
        /// </summary>
        public int Compare(object x, object y)
        {
            var keyValueRow1 = x as IDataRow;
            var keyValueRow2 = y as IDataRow;

            var value1 = (T)keyValueRow1[ColumnId];
            var value2 = (T)keyValueRow2[ColumnId];

            if (SortDirection == ListSortDirection.Ascending)
            {
                return OnCompare(value1, value2);
            }

            // Descending swaps the arguments, so a subclass only has to compare in ascending
            // order.
            return OnCompare(value2, value1);
        }
    }
}
