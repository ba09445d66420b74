/*
 * A row whose values are looked up by column key, and are also available at full precision.
 */
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
  public interface IDataRow : INotifyPropertyChanged
  {
    object this[string index] { get; }

    object GetRowValueWithFullPrecision(string index);
  }
}
