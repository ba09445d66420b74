namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using System.Collections.Generic;
  using System.Windows;

  /// <summary>
  /// Positions the labels vertically centered at the bottom of their reported location.
  /// </summary>
  public class PositionLabelOnTailStrategy : ILabelLayoutStrategy {
    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Positions the labels vertically centered at the bottom of their reported location.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      foreach (var info in infoList) {
        // The label is raised by half its height and then by a further 5 units, so its centre sits
        // just above the reported point.
        info.LayoutRect = Rect.Offset(info.LayoutRect, 0, -info.LayoutRect.Height / 2);
        info.LayoutRect = Rect.Offset(info.LayoutRect, 0, -5);
      }
    }

    #endregion Methods
  }
}
