namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Hides labels that correspond to the same element and xray line.
  /// </summary>
  public class HideLabelsForSameLineStrategy : ILabelLayoutStrategy {
    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Hides labels that correspond to the same element and xray line.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      // Labels without a peak sort as an empty PeakLabel, so the largest areas come first and keep
      // their labels.
      var orderedLabels = infoList.Where(i => !i.Hidden).OrderByDescending(i => (i.PeakLabel ?? new PeakLabel()).PeakArea);

      foreach (var layoutInfo in orderedLabels) {
        var info = layoutInfo;
        if(info.PeakLabel != null && info.PeakLabel.LineCode != SpectrumAnalysis.Interfaces.XrayLineCode.Undefined && !info.Hidden) {
          // Only labels after the current one, which have smaller areas, are candidates for
          // hiding; the query is lazy, so hiding done in earlier passes is already seen.
          foreach(var peakLabel in orderedLabels.SkipWhile(i => i != info).Skip(1)) {
            if(peakLabel.PeakLabel == null)
              continue;
            if(peakLabel.PeakLabel.AtomicNumber == info.PeakLabel.AtomicNumber
              && peakLabel.PeakLabel.LineCode == info.PeakLabel.LineCode
              && peakLabel.PeakLabel.Order == info.PeakLabel.Order
            ) {
              // Labels moved away from their anchor by one unit or more stay visible.
              if (peakLabel.LabelOffset.LengthSquared < 1.0) {
                peakLabel.Hidden = true;
              }
            }
          }
        }
      }
    }

    #endregion Methods
  }
}
