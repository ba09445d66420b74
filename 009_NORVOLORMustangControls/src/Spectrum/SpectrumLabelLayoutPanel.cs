/*
 * Positions label elements at points given by attached anchor coordinates and an offset, then
 * passes them through a fixed chain of layout strategies that may move or hide them before
 * arranging. Measure gives every child unlimited space and asks the parent for no space itself.
 * Arrange builds one LabelLayoutInfo per non-null child, with its rect centred on the anchor and
 * shifted by the offset. It runs the whole list through each strategy in turn, then arranges each
 * child at its resulting rect. Hidden labels are placed far off-screen, and SpectrumLabelChrome
 * children are told the vector from their centre back to their anchor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Controls.Spectrum.LabelLayout;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class SpectrumLabelLayoutPanel : Panel
    {
        #region Dependency Properties

        /// <summary>
        /// Changing AnchorX, AnchorY or Offset on a child re-runs the panel's arrange pass, so the
        /// strategy chain always sees current positions.
        /// </summary>
        public static readonly DependencyProperty AnchorXProperty =
            DependencyProperty.RegisterAttached("AnchorX", typeof(double),
            typeof(SpectrumLabelLayoutPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static double GetAnchorX(DependencyObject d) { return (double)d.GetValue(AnchorXProperty); }
        public static void SetAnchorX(DependencyObject d, double value) { d.SetValue(AnchorXProperty, value); }

        public static readonly DependencyProperty AnchorYProperty =
            DependencyProperty.RegisterAttached("AnchorY", typeof(double),
            typeof(SpectrumLabelLayoutPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static double GetAnchorY(DependencyObject d) { return (double)d.GetValue(AnchorYProperty); }
        public static void SetAnchorY(DependencyObject d, double value) { d.SetValue(AnchorYProperty, value); }

        /// <summary>
        /// The default zero vector leaves the label centred exactly on its anchor point.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.RegisterAttached("Offset", typeof(Vector), typeof(SpectrumLabelLayoutPanel),
            new FrameworkPropertyMetadata(new Vector(), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static Vector GetOffset(DependencyObject d) { return (Vector)d.GetValue(OffsetProperty); }
        public static void SetOffset(DependencyObject d, Vector value) { d.SetValue(OffsetProperty, value); }

        #endregion

        public SpectrumLabelLayoutPanel()
        {
            // Each strategy receives the list as the previous one left it, so order matters; the
            // shifting strategy runs twice, with -1 before and 1 after the top-of-view
            // restriction.
            LayoutStrategies = new ILabelLayoutStrategy[] {
					new PositionLabelOnTailStrategy(),
					new HideLabelsForSameLineStrategy(),
					new HideLessImportantLabelsStrategy(),
					new HideSimilarCollidingLabelsStrategy(),
					new ShiftLabelsToAvoidCollisionsStrategy(-1), // Up
					new RestrictLabelsToTopOfViewStrategy(),
					new ShiftLabelsToAvoidCollisionsStrategy(1), // down
				};
        }

        public IEnumerable<ILabelLayoutStrategy> LayoutStrategies { get; private set; }

        #region Layout

        protected override Size MeasureOverride(Size availableSize)
        {
            // Infinite space lets each child report its natural size, which GetLayoutInfo then
            // uses as the size of the label rect.
            var availSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                    child.Measure(availSize);
            }
            // The panel reports zero desired size; children are placed purely by their anchors,
            // independent of the panel's own size.
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The info list is rebuilt from the attached properties on every arrange, so
            // adjustments made by strategies in an earlier pass do not accumulate.
            var layoutInfoList = GetLayoutInfo(InternalChildren);
            if (LayoutStrategies != null)
            {
                foreach (var layoutStrategy in LayoutStrategies)
                {
                    layoutStrategy.AdjustLabelLayout(layoutInfoList);
                }
            }
            ArrangeChildren(layoutInfoList);

            return finalSize;
        }

        private static List<LabelLayoutInfo> GetLayoutInfo(UIElementCollection children)
        {
            List<LabelLayoutInfo> layoutList = new List<LabelLayoutInfo>();

            foreach (UIElement child in children)
            {
                if (child != null)
                {
                    // Get basic measurements
                    var anchor = new Point(GetAnchorX(child), GetAnchorY(child));
                    var offsetVector = GetOffset(child);

                    double desiredHeight = child.DesiredSize.Height;
                    double desiredWidth = child.DesiredSize.Width;

                    // Compute the label Rect around the anchor point
                    Rect labelRect = new Rect(new Point(anchor.X - desiredWidth / 2, anchor.Y - desiredHeight / 2), child.DesiredSize);
                    // Example: anchor (100, 40), desired size 60×20 and offset (0, -15) give a
                    // rect starting at (70, 30) that the offset moves to (70, 15).
                    labelRect.Offset(offsetVector);

                    // Add to list
                    layoutList.Add(new LabelLayoutInfo(child, anchor, offsetVector, labelRect));
                }
            }

            return layoutList;
        }

        private static void ArrangeChildren(IEnumerable<LabelLayoutInfo> layoutInfoList)
        {
            foreach (var info in layoutInfoList)
            {
                Rect arrangeRect = info.LayoutRect;


                // Hidden children keep their size and are still arranged, only at a far-away
                // location, rather than being skipped.
                if (info.Hidden)
                {
                    // Trick to remove UIElement from arrange rect by moving it off the
                    // visible plot area.
                    arrangeRect = new Rect(new Point(-50000, -50000), arrangeRect.Size);
                }

                // Arrange the element in its layout positions
                info.Element.Arrange(arrangeRect);

                // We also need to tell the label chrome about where we want them to point
                var element = info.Element as SpectrumLabelChrome;
                if (element != null)
                {
                    if (!info.Hidden)
                    {
                        // Continuing the example, a rect at (70, 15) sized 60×20 has centre (100,
                        // 25); anchor (100, 40) then gives an AnchorOffset of (0, 15).
                        var center = arrangeRect.Location + new Vector(arrangeRect.Width / 2, arrangeRect.Height / 2);
                        var anchor = info.AnchorPoint;
                        element.AnchorOffset = anchor - center;
                    }
                    else
                    {
                        // Hidden labels get a zero offset so nothing points from their off-screen
                        // position.
                        element.AnchorOffset = new Vector(0, 0);
                    }
                }
            }
        }
        #endregion

    }
}
