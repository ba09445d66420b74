/*
 * Pushes each visible label vertically in fixed steps until it clears every label ranked above it
 * by peak area.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Shifts labels
  /// </summary>
  public class ShiftLabelsToAvoidCollisionsStrategy : ILabelLayoutStrategy {
    /// <summary>
    /// Vertical step per shift; a negative value also reverses the sort order.
    /// </summary>
    private double shiftIncrement;

    public ShiftLabelsToAvoidCollisionsStrategy(double shiftIncrement) {
      this.shiftIncrement = shiftIncrement;
    }

    #region Methods (1)

    // Public Methods (1) 

    /// <summary>
    /// Shifts labels vertically until they no longer collide with labels of larger peaks.
    /// </summary>
    public void AdjustLabelLayout(IList<LabelLayoutInfo> infoList) {
      var orderedLabels = infoList.Where(i => !i.Hidden).OrderByDescending(i => (i.PeakLabel ?? new PeakLabel()).PeakArea * shiftIncrement);

      foreach (var layoutInfo in orderedLabels) {
        var info = layoutInfo;
        foreach (var peakLabel in orderedLabels.SkipWhile(i => i != info).Skip(1)) {
          // Labels one unit or more from their anchor are never shifted. With a step of 5 and a
          // 12-unit overlap, the label moves three times before it stops intersecting.
          while (peakLabel.LabelOffset.LengthSquared < 1.0) {
            if (peakLabel.LayoutRect.IntersectsWith(info.LayoutRect)) {
              peakLabel.LayoutRect = Rect.Offset(peakLabel.LayoutRect, 0, shiftIncrement);
            } else {
              break;
            }
          }
        }
      }
    }
    #endregion Methods
  }
}
