/*
 * Sort state of a data column: not sorted, ascending or descending.
 */
namespace NORVOLOR.Mustang.Controls
{
  public enum DataSortDirection
  {
    NotSorted,
    Ascending,
    Descending,
  }
}
