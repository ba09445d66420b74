/*
 * A named line entry with a height and value that raises change notifications.
 */
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
    public interface ILineDetail : INotifyPropertyChanged
    {
        float Height { get; set; }
        string Name { get; set; }
        float Value { get; set; }

    }
}
