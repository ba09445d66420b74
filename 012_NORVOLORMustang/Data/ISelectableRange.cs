using System.ComponentModel;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// A range of levels that can be selected and is shown in a colour.
    /// </summary>
    public interface ISelectableRange : INotifyPropertyChanged
    {
        /// <summary>Gets the colour the range is shown in.</summary>
        Color Color { get; }

        /// <summary>Gets or sets whether the range is selected.</summary>
        bool IsSelected { get; set; }

        /// <summary>Gets or sets the lower level.</summary>
        double LowerLevel { get; set; }

        /// <summary>Gets or sets the upper level.</summary>
        double UpperLevel { get; set; }
    }
}
