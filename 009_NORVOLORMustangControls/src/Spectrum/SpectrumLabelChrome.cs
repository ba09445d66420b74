/*
 * Draws the border and background of a peak label around its child, using AnchorOffset to place
 * the peak relative to the label's centre. When the viewer's peak-label outline flag is off, it
 * draws a transparent-filled rectangle. If the offset is large, it also adds a one-unit leader
 * line to the nearest edge midpoint. When the flag is on and the anchor lies outside the label, it
 * draws a filled callout whose outline detours from one edge out to the anchor point. Otherwise it
 * draws a plain filled rectangle. All four properties are registered with AffectsRender, so
 * changing any of them redraws the chrome.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class SpectrumLabelChrome : Decorator
    {
        static SpectrumLabelChrome()
        {
            // Sets the default style key to this type, so a theme style keyed on
            // SpectrumLabelChrome is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpectrumLabelChrome), new FrameworkPropertyMetadata(typeof(SpectrumLabelChrome)));
        }

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(SpectrumLabelChrome),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Double), typeof(SpectrumLabelChrome),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(SpectrumLabelChrome),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// This is the offset from the label's centre to the peak it points at; the default zero
        /// vector puts the anchor at the centre.
        /// </summary>
        public static readonly DependencyProperty AnchorOffsetProperty =
            DependencyProperty.Register("AnchorOffset", typeof(Vector), typeof(SpectrumLabelChrome),
            new FrameworkPropertyMetadata(default(Vector), FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public Double BorderThickness
        {
            get { return (Double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Vector AnchorOffset
        {
            get { return (Vector)GetValue(AnchorOffsetProperty); }
            set { SetValue(AnchorOffsetProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // One pen draws both the rectangle and the callout outline. With the standard WPF Pen,
            // a null BorderBrush or a zero thickness leaves no visible border.
            var borderPen = new Pen(this.BorderBrush, this.BorderThickness);
            var size = this.RenderSize;

            var bounds = new Rect(size);

            var actualWidth = size.Width;
            var actualHeight = size.Height;
            var anchorOffset = this.AnchorOffset;

            // The anchor is expressed in the chrome's own coordinates. For example, a 60x20 label
            // with offset (0,-30) puts the anchor at (30,-20), above the top edge.
            var anchorPoint = new Point(actualWidth / 2, actualHeight / 2) + anchorOffset;
            if (!SpectrumViewer.GetIsPeakLabelOutlineEnabled(this))
            {
                // A SolidColorBrush built with its default colour has zero alpha, so the rectangle
                // and line get no visible fill.
                var transparentBackground = new SolidColorBrush();  
                // The leader line is drawn only when the offset reaches past two thirds of the
                // width horizontally or past the full height vertically. For a 60x20 label, that
                // means |X| > 40 or |Y| > 20.
                if (Math.Abs(anchorOffset.X) > (actualWidth * 2.0 / 3.0) || Math.Abs(anchorOffset.Y) > actualHeight)
                {
                    // Double/drag offset case when the label overflows the normal width
                    // Center line draw from the peak to the middle of a wide target edge so that neighboring 
                    // peak adorners can be double-dragged - DE3959
                    Point attachmentPoint;
                    // The dominant axis of the offset picks the edge. A mostly vertical offset
                    // attaches to the middle of the top or bottom edge, and anything else, ties
                    // included, attaches to the left or right middle.
                    if (Math.Abs(anchorOffset.Y) > Math.Abs(anchorOffset.X))
                    {
                        attachmentPoint = anchorOffset.Y < 0 ? new Point(actualWidth / 2, 0) : new Point(actualWidth / 2, actualHeight);
                    }
                    else
                    {
                        attachmentPoint = anchorOffset.X < 0 ? new Point(0, actualHeight / 2) : new Point(actualWidth, actualHeight / 2);
                    }
                                             
                    var centeredTargetLine = new LineGeometry(anchorPoint, attachmentPoint);
                    centeredTargetLine.Freeze();
                    drawingContext.DrawGeometry(transparentBackground, new Pen(this.BorderBrush, 1.0), centeredTargetLine);
                }

                // In this path the rectangle is drawn whether or not the leader line was added,
                // and Background is never used.
                drawingContext.DrawRectangle(transparentBackground, borderPen, bounds);
                return;
            }

            // A callout is drawn only when the anchor falls outside the bounds. An anchor inside
            // the label falls through to the plain rectangle at the end.
            if (!bounds.Contains(anchorPoint))
            {
                List<Point> figurePoints;
                // The edge is chosen by the same dominant-axis rule as the leader line. Each point
                // list starts 3.5 to one side of the facing edge's midpoint, walks round the
                // rectangle and ends 3.5 to the other side, leaving a 7-unit gap.
                if (Math.Abs(anchorOffset.Y) > Math.Abs(anchorOffset.X))
                {
                    figurePoints = anchorOffset.Y < 0 ?
                                   new List<Point>
                                   {
                                       new Point(actualWidth / 2 + 3.5, 0),
                                       new Point(actualWidth, 0),
                                       new Point(actualWidth, actualHeight),
                                       new Point(0, actualHeight),
                                       new Point(0, 0),
                                       new Point(actualWidth / 2 - 3.5, 0)
                                   } :
                                   new List<Point>
                                   {
                                       new Point(actualWidth / 2 - 3.5, actualHeight),
                                       new Point(0, actualHeight),
                                       new Point(0, 0),
                                       new Point(actualWidth, 0),
                                       new Point(actualWidth, actualHeight),
                                       new Point(actualWidth / 2 + 3.5, actualHeight)
                                   };
                }
                else
                {
                    figurePoints = anchorOffset.X < 0 ?
                                   new List<Point>
                                   {
                                       new Point(0, actualHeight / 2 - 3.5),
                                       new Point(0, 0),
                                       new Point(actualWidth, 0),
                                       new Point(actualWidth, actualHeight),
                                       new Point(0, actualHeight),
                                       new Point(0, actualHeight / 2 + 3.5)
                                   } :
                                   new List<Point>
                                   {
                                       new Point(actualWidth, actualHeight / 2 + 3.5),
                                       new Point(actualWidth, actualHeight),
                                       new Point(0, actualHeight),
                                       new Point(0, 0),
                                       new Point(actualWidth, 0),
                                       new Point(actualWidth, actualHeight / 2 - 3.5)
                                   };
                }

                var streamGeometry = new StreamGeometry();
                var context = streamGeometry.Open();
                // Starting the figure at the anchor makes the first and last segments the two
                // sides of the pointer. isClosed joins the final point back to the anchor across
                // the 7-unit gap.
                context.BeginFigure(anchorPoint, isFilled: true, isClosed: true);
                context.PolyLineTo(figurePoints, true, true);

                context.Close();
                streamGeometry.Freeze();
                // Unlike the outline-off path, the callout is filled with Background.
                drawingContext.DrawGeometry(this.Background, borderPen, streamGeometry);
                return;
            }

            // The anchor lies inside the label here, so no pointer is drawn and the full rectangle
            // takes the background fill.
            drawingContext.DrawRectangle(this.Background, borderPen, bounds);
        }
    }
}
