/*
 * A non-generic comparer that also carries the sort direction to apply.
 */
using System.Collections;

namespace NORVOLOR.Mustang.Controls
{
  public interface IColumnComparer : IComparer
  {
    DataSortDirection DataSortDirection { get; set; }
  }
}
