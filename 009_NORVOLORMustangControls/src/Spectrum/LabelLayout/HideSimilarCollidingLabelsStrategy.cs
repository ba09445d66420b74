namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Hides labels that correspond to a different line of the same type of element
  /// and that has an intense count rate.
  /// </summary>
  public class HideSimilarCollidingLabelsStrategy : ILabelLayoutStrategy {
    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Hides labels that correspond to a different line of the same type of element
    /// and that has an intense count rate.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      // Labels are visited in order of falling peak area, so the most intense peak of an element
      // keeps its label.
      var orderedLabels = infoList.Where(i => !i.Hidden).OrderByDescending(i => (i.PeakLabel ?? new PeakLabel()).PeakArea);

      foreach(var layoutInfo in orderedLabels) {
        var info = layoutInfo;
        if(info.PeakLabel != null && !info.Hidden) {
          var alphaArea = new Rect(
            info.LayoutRect.Left, Double.MinValue / 2,
            info.LayoutRect.Width, Double.MaxValue);
          // Any smaller label of the same element in the same column is hidden, whatever its line.
          foreach (var peakLabel in orderedLabels.SkipWhile(i => i != info).Skip(1)) {
            if(peakLabel.PeakLabel == null)
              continue;
            if (peakLabel.PeakLabel.AtomicNumber == info.PeakLabel.AtomicNumber) {
              if (peakLabel.LabelOffset.LengthSquared < 1.0) {
                if(peakLabel.LayoutRect.IntersectsWith(alphaArea)) {
                  peakLabel.Hidden = true;
                }
              }
            }
          }
        }
      }
    }
    #endregion Methods
  }
}
