/*
 * Checks the three column comparers by sorting one-cell rows: each test builds a comparer for the
 * single column, and Sort wraps every string in a Row, sorts the array with that comparer and
 * reads the cells back in their new order. Sort sets the thread culture to the invariant culture
 * only for the sort and puts the old one back afterwards, so anything culture-dependent inside a
 * comparer sees the same culture on every machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Controls;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// Sorting a data grid column: the column comparers order the rows by the cells of their column.
    /// </summary>
    public class ColumnSortingTests
    {
        private const string Column = "value";

        [Fact]
        public void DoubleColumnSortsCellsAsNumbersAndDescendingReversesTheOrder()
        {
            var comparer = new DoubleColumnComparer(Column);

            // Ascending, the non-number "abc" comes before both numbers, and "2" precedes "10"; a
            // text comparison would put "10" first, so this order is numeric.
            Assert.Equal(new[] { "abc", "2", "10" }, Sort(comparer, "10", "2", "abc"));

            // The direction is set on the same comparer, and the whole order flips so "abc" goes
            // last; the input order also differs from the first sort.
            comparer.DataSortDirection = DataSortDirection.Descending;
            Assert.Equal(new[] { "10", "2", "abc" }, Sort(comparer, "2", "abc", "10"));
        }

        [Fact]
        public void NumericStringColumnSortsAscendingNumbersSmallestFirstAndEmptyCellsLast()
        {
            var comparer = new NumericStringComparer { ColumnId = Column };

            // The empty cell goes last although ascending puts the non-number "abc" first, so this
            // comparer handles an empty cell apart from other non-numeric text.
            Assert.Equal(new[] { "abc", "2", "10", "" }, Sort(comparer, "2", "", "abc", "10"));
        }

        [Fact]
        public void StringColumnSortsOrdinally()
        {
            // Ordinal order compares character codes, and uppercase letters come before lowercase
            // ones, so "Z" sorts ahead of "a" and "b".
            Assert.Equal(new[] { "Z", "a", "b" }, Sort(new StringColumnComparer(Column), "b", "a", "Z"));
        }

        private static string[] Sort(IComparer comparer, params string[] cells)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var rows = cells.Select(c => new Row(c)).ToArray();
                Array.Sort(rows, comparer);
                return rows.Select(r => (string)r[Column]).ToArray();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        /// <summary>
        /// A minimal IDataRow holding one cell under the Column key; the indexer and
        /// GetRowValueWithFullPrecision return the same stored string, so the result holds
        /// whichever of them a comparer reads.
        /// </summary>
        private sealed class Row : IDataRow
        {
            private readonly Dictionary<string, object> cells;

            public Row(string value)
            {
                cells = new Dictionary<string, object> { { Column, value } };
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public object this[string index] => cells[index];

            public object GetRowValueWithFullPrecision(string index) => cells[index];
        }
    }
}
