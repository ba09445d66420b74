using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.MiniQuant {
    /// <summary>
    /// Defines a grid square with dependency properties
    /// </summary>
    public class GridSquare : FrameworkElement {
        /// <summary>
        /// Identifies the GridSquare.BackgroundProperty dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
                "Background",
                typeof(Brush),
                typeof(GridSquare),
                new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender)
                );

        /// <summary>
        /// Identifies the GridSquare.ForegroundProperty dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
                "Foreground",
                typeof(Brush),
                typeof(GridSquare),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(194, 194, 194)), FrameworkPropertyMetadataOptions.AffectsRender)
                );

        /// <summary>
        /// Identifies the GridSquare.ResultPercentTicksProperty dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ResultPercentTicksProperty = DependencyProperty.Register(
                "ResultPercentTicks",
                typeof(int),
                typeof(GridSquare),
                new FrameworkPropertyMetadata(10, FrameworkPropertyMetadataOptions.AffectsRender)
                );

        /// <summary>
        /// GridSquare's background
        /// </summary>
        public Brush Background {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// GridSquare's forground
        /// </summary>
        public Brush Foreground {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// Specifies the number of GridSquare ticks to draw across the grid square background.
        /// </summary>
        public int ResultPercentTicks {
            get { return (int)GetValue(ResultPercentTicksProperty); }
            set { SetValue(ResultPercentTicksProperty, value); }
        }

        /// <summary>
        /// OnRender method for Overload
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext) {
            //Define Stroke thickness.
            double strokeThickness = 2.0;
            // The pen is created anew on each render, so a changed Foreground shows up on the next
            // redraw.
            Pen pen = new Pen(Foreground, strokeThickness);

            //Top left corner of the drawing canvas.
            double xOrigin = 0.0;
            double yOrigin = 0.0;

            //Start point of the current tick block
            Point start = new Point();

            //Space or distance needed between start point of two GridSquares
            double divisionLength = ActualWidth / ResultPercentTicks;
            //Iterate tick count number of time to render the GridSquare
            for(int i = 0; i < ResultPercentTicks; i++) {
                // Blocks are laid out left to right in equal slots; with ActualWidth 200 and 10
                // ticks each slot is 20 wide and block 3 starts at 60.
                start.X = xOrigin + (i * divisionLength);
                start.Y = yOrigin;
                // Half the stroke is taken off each block and the block is shifted right by the
                // same half, so adjacent outlines leave a visible gap; with a slot of 20 the block
                // is 19 wide, starting 1 unit into its slot.
                double tickWidth = divisionLength - strokeThickness * 0.5;
                // When the element is narrower than the stroke, the width is clamped to zero,
                // because Rect rejects a negative width.
                tickWidth = tickWidth > 0?tickWidth:0;
                // Each block spans the full height; half the stroke is drawn outside the block's
                // top and bottom edges.
                Rect rect = new Rect(start.X + strokeThickness * 0.5, start.Y, tickWidth, ActualHeight);
                drawingContext.DrawRectangle(Background, pen, rect);
            }

        }
    }
}
