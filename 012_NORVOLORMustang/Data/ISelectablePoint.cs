using System.ComponentModel;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// A level that can be dragged on a plot, shown in a colour.
    /// </summary>
    public interface ISelectablePoint : INotifyPropertyChanged
    {
        /// <summary>Gets the colour the point is shown in.</summary>
        Color Color { get; }

        /// <summary>Gets or sets the level.</summary>
        double Level { get; set; }
    }
}
