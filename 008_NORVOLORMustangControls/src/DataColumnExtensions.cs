using System.Collections.Generic;
using NORVOLOR.Mustang.Controls;
using NORVOLOR.Mustang.Diagnostics;

// ReSharper disable once CheckNamespace
namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Extensions for <see cref="IDataColumn"/>.
    /// </summary>
    public static class DataColumnExtensions
    {
        /// <summary>
        /// Flattens a data column so any encapsulated grouped columns are unpacked into a sequence of data columns.
        /// </summary>
        /// <param name="dataColumn">The encapsulating data column. Can be <see cref="IGroupedDataColumn"/>.</param>
        /// <returns>A sequence of data columns consisting of any columns found within the original, including itself if it had no children.</returns>
        public static IEnumerable<IDataColumn> Flatten(this IDataColumn dataColumn)
        {
            // A null column throws before any type check.
            ArgumentValidator.ThrowIfNull(dataColumn, nameof(dataColumn));

            // A grouped column yields only its direct Columns. The group itself is left out, and
            // nested groups are not unpacked any further.
            if(dataColumn is IGroupedDataColumn dataColumns)
            {
                return dataColumns.Columns;
            }

            // Any other column becomes a one-element sequence.
            return new[] {dataColumn};
        }
    }
}
