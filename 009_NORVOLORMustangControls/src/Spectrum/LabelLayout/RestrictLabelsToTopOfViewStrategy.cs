namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using System.Collections.Generic;
  using System.Windows;

  /// <summary>
  /// Restricts all labels to the top of the view.
  /// </summary>
  public class RestrictLabelsToTopOfViewStrategy : ILabelLayoutStrategy {
    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Restricts all labels to the top of the view.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      foreach (var info in infoList) {
        // A label sticking out above the view is moved down until its top sits at zero.
        if (info.LayoutRect.Top < 0) {
          info.LayoutRect = Rect.Offset(info.LayoutRect, 0, -info.LayoutRect.Top);
        }
      }
    }

    #endregion Methods
  }
}
