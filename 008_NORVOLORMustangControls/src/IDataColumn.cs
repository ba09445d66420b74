/*
 * Describes a configurable data column: a fixed id and cell style, plus editable title, tooltip,
 * display order, width and sort direction.
 */
namespace NORVOLOR.Mustang.Controls
{
  public interface IDataColumn : IConfigurableItem
  {
    string Id { get; }

    string Title { get; set; }

    string ToolTip { get; set; }

    int DisplayIndex { get; set; }

    double Width { get; set; }

    DataSortDirection SortDirection { get; set; }

    string ColumnCellStyle { get; }
  }
}
