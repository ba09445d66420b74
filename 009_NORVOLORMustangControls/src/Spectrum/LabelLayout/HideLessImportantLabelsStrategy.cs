/*
 * Hides peak labels that share a horizontal span with an alpha line label, then those sharing a
 * span with a beta line label, using one overlap helper called twice. A label hidden by the first
 * call is skipped as a hider in the second.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using log4net;
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;
  using NORVOLOR.Mustang.SpectrumAnalysis.Utilities;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Hides labels that have a more intense counterpart.
  /// </summary>
  public class HideLessImportantLabelsStrategy : ILabelLayoutStrategy {
    #region Methods (3)

    // Public Methods (1) 

    /// <summary>
    /// Hides labels that overlap alpha line labels, then labels that overlap beta line labels.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      var alphaLineLabels = GetAlphaLineLabels(infoList);
      // Everything not selected as alpha, including labels with no peak label, which the helper
      // skips.
      var betaLineLabels = infoList.Except(alphaLineLabels);
      HideOverlappingLines(alphaLineLabels, betaLineLabels);

      // Runs after the alpha pass, so beta labels it already hid cannot hide others here.
      var mAlphaLineLabels = GetBetaLineLabels(infoList);
      var nonMAlphaLineLabels = betaLineLabels.Except(mAlphaLineLabels);
      HideOverlappingLines(mAlphaLineLabels, nonMAlphaLineLabels);
    }
    #endregion Methods

    #region Helpers (3) 

     // Private Methods (3) 

    private static IEnumerable<LabelLayoutInfo> GetAlphaLineLabels(IList<LabelLayoutInfo> infoList) {
      return infoList.Where(info => info.PeakLabel != null && XrayDatabase.IsAlphaLine(info.PeakLabel.LineCode));
    }

    private static IEnumerable<LabelLayoutInfo> GetBetaLineLabels(IList<LabelLayoutInfo> infoList) {
      return infoList.Where(info => info.PeakLabel != null && XrayDatabase.IsBetaLine(info.PeakLabel.LineCode));
    }

    /// <summary>
    /// For each label in <paramref name="hidingLines"/> hides all labels in 
    /// <paramref name="hideableLines"/> that overlap.
    /// </summary>
    private static void HideOverlappingLines(IEnumerable<LabelLayoutInfo> hidingLines, IEnumerable<LabelLayoutInfo> hideableLines) {
      foreach (var info in hidingLines) {
        var info1 = info;
        if (info1.PeakLabel != null && !info1.Hidden) {
          // A strip spanning every vertical position across this label's width, so only horizontal
          // extents matter: a label at Left 100 and Width 20 hides a label spanning x 115 to 140
          // at any height.
          var alphaArea = new Rect(
            info1.LayoutRect.Left, Double.MinValue / 2,
            info1.LayoutRect.Width, Double.MaxValue);
          foreach (var hideableLabel in hideableLines) {
            // Only labels less than one unit from their anchor can be hidden; labels that have
            // been moved stay visible.
            if (hideableLabel.PeakLabel != null
                && hideableLabel.LabelOffset.LengthSquared < 1.0) {
              if (hideableLabel.LayoutRect.IntersectsWith(alphaArea)) {
                hideableLabel.Hidden = true;
              }
            }
          }
        }
      }
    }
    #endregion Helpers
  }
}
