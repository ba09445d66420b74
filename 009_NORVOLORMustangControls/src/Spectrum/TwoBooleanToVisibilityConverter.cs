namespace NORVOLOR.Mustang.Controls.Spectrum {
  using Microsoft.Research.DynamicDataDisplay.Converters;
  using System;
  using System.Globalization;
  using System.Windows;

  /// <summary>
  /// Converts two booleans to a visibility value.
  /// </summary>
  public class TwoBooleanToVisibilityConverter : TwoValuesMultiConverter<bool, bool>  {
    #region Methods (1)

    // Protected Methods (1) 

    /// <summary>
    /// Converts two <see cref="bool"/> values to a visibility value.
    /// </summary>
    protected override object ConvertCore(bool value1, bool value2, Type targetType, object parameter, CultureInfo culture) {
      // Both flags must be true to show the element; any false gives Collapsed, so the element
      // takes no layout space rather than just being invisible.
      return value1 && value2 ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion Methods
  }
}
