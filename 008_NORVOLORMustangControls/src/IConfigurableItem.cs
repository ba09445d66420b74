/*
 * A viewable item with change notification and settable enabled and checked flags.
 */
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
  public interface IConfigurableItem : IViewableItem, INotifyPropertyChanged
  {
    bool IsEnabled { get; set; }

    bool IsChecked { get; set; }
  }
}
