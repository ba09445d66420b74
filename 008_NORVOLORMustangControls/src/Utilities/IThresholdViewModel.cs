using System.ComponentModel;
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls.Utilities
{
  /// <summary>
  /// A selectable level range with minimum and maximum, drawn with others that may overlap.
  /// </summary>
  public interface IThresholdViewModel : ISelectableRange, INotifyPropertyChanged
  {
    /// <summary>
    /// Gets the unique ID for the view model.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    int Id { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is overlapped.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is overlapped; otherwise, <c>false</c>.
    /// </value>
    bool IsOverlapped { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is visible.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
    /// </value>
    bool IsVisible { get; set; }

    /// <summary>
    /// Gets or sets the minimum level.
    /// </summary>
    /// <value>
    /// The minimum level.
    /// </value>
    double MinLevel { get; set; }

    /// <summary>
    /// Gets or sets the maximum level.
    /// </summary>
    /// <value>
    /// The maximum level.
    /// </value>
    double MaxLevel { get; set; }
  }
}
