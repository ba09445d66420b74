/*
 * A data column that supplies the comparer used to sort it.
 */
namespace NORVOLOR.Mustang.Controls
{
  public interface ISortableDataColumn : IDataColumn
  {
    IColumnComparer Comparer { get; }
  }
}
