using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;


namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// The methods and properties that all periodic table elements must implement.
    /// </summary>
    public interface IElement : INotifyPropertyChanged
    {
        /// <summary>
        /// The interface extends INotifyPropertyChanged, so settable members are expected to raise
        /// PropertyChanged.
        /// </summary>
        int AtomicNumber { get; set; }
        float AtomicWeight { get; set; }

        /// <summary>
        /// A colour band is a group of elements that share the same chemical characteristics.
        /// </summary>
        string ColourBand { get; set; }

        string BrushKey { get; set; }
        string ColourKey { get; set; }

        /// <summary>
        /// Column within the periodic table, starting from 0.
        /// </summary>
        int Column { get; set; }
        float Density { get; set; }
        /// <summary>
        /// DisplayLines and HasLines have no setters, so callers can only read them.
        /// </summary>
        string DisplayLines { get; }
        ObservableCollection<ILineDetail> LineDetails { get; set; }
        bool HasLines { get; }

        /// <summary>
        /// Name of the element, e.g. Iron, or Uranium.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Row within the periodic table, starting from 0.
        /// </summary>
        int Row { get; set; }

        /// <summary>
        /// Symbol for the element, e.g. Fe, or U.
        /// </summary>
        string Symbol { get; set; }

        Color ElementColour { get; set; }

    }
}
