/*
 * A data column made of child columns, with an event raised when column properties change.
 */
using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Controls
{
  public interface IGroupedDataColumn : IDataColumn
  {
    event EventHandler<EventArgs> ColumnPropertyChanged;

    IReadOnlyList<IDataColumn> Columns { get; }
  }
}
