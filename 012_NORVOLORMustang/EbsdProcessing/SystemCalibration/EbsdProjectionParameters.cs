using System.Windows;

namespace NORVOLOR.Mustang.EbsdProcessing.SystemCalibration
{
    /// <summary>
    /// Where the EBSD detector sees the pattern from: the pattern centre (the foot of the
    /// perpendicular from the beam spot to the screen) as fractions of the pattern's width and
    /// height from its top-left corner, and the spot's distance from the screen as a fraction of
    /// the pattern's width (pattern units).
    /// </summary>
    public class EbsdProjectionParameters
    {
        /// <summary>Initializes the parameters.</summary>
        public EbsdProjectionParameters(double patternCenterXPu, double patternCenterYPu, double detectorDistancePu)
        {
            PatternCenterXPu = patternCenterXPu;
            PatternCenterYPu = patternCenterYPu;
            DetectorDistancePu = detectorDistancePu;
        }

        /// <summary>Initializes the parameters from a pattern centre in pattern units.</summary>
        public EbsdProjectionParameters(Point patternCenterPu, double detectorDistancePu)
            : this(patternCenterPu.X, patternCenterPu.Y, detectorDistancePu)
        {
        }

        /// <summary>Gets the pattern centre's distance from the left, a fraction of the width.</summary>
        public double PatternCenterXPu { get; }

        /// <summary>Gets the pattern centre's distance from the top, a fraction of the height.</summary>
        public double PatternCenterYPu { get; }

        /// <summary>Gets the detector distance, a fraction of the width.</summary>
        public double DetectorDistancePu { get; }

        /// <summary>The pattern centre in a pattern shown at the given size.</summary>
        public Point GetPatternCenterDisplayPoint(Size displaySize)
        {
            return new Point(PatternCenterXPu * displaySize.Width, PatternCenterYPu * displaySize.Height);
        }

        /// <summary>The pattern centre, in pattern units, of a point of a pattern shown at the given size.</summary>
        public static Point GetPatternCenterFromDisplayPoint(Point displayPoint, Size displaySize)
        {
            return new Point(displayPoint.X / displaySize.Width, displayPoint.Y / displaySize.Height);
        }
    }
}
