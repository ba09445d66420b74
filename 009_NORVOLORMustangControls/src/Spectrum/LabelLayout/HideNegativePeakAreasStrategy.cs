namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using System.Collections.Generic;
  using System.Windows;

  /// <summary>
  /// Hides labels that have a negative peak area.
  /// </summary>
  public class HideNegativePeakAreasStrategy : ILabelLayoutStrategy {
    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Hides labels that have a negative peak area.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      foreach (var info in infoList) {
        // Labels with no peak label are left untouched.
        if(info.PeakLabel != null && !info.Hidden && info.PeakLabel.PeakArea < 0.0) {
          info.Hidden = true;
        }
      }
    }

    #endregion Methods
  }
}
