using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using NORVOLOR.Mustang.Controls.Linescan.InteractionTools;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Linescan;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.Linescan.InteractionTools
{
	/// <summary>
	/// Interaction logic for LinePointSelectionTool.xaml
	/// </summary>
	public partial class LinePointSelectionTool : ContentGraph, ICloneable, INotifyPropertyChanged
	{

        /// <summary>
        /// Raised on a left click over a plotted linescan, carrying a one-point segment at the
        /// snapped index; mouse moves never raise it.
        /// </summary>
        public event EventHandler<LinePointSelectedEventArgs> PointSelected;
		/// <summary>
        /// Gets or sets the position of the cursor.
        /// </summary>
        public double CursorPosition
        {
            get { return (double)GetValue(CursorPositionProperty); }
            set { SetValue(CursorPositionProperty, value); }
        }

        /// <summary>
        /// The dependency property that backs the <see cref="CursorPosition"/> property.
        /// </summary>
        public static readonly DependencyProperty CursorPositionProperty =
            DependencyProperty.Register("CursorPosition",
                                typeof(double), typeof(LinePointSelectionTool),
                                new FrameworkPropertyMetadata(0.0,
                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                OnCursorPositionChanged));

        /// <summary>
        /// Handles changes to the <see cref="CursorPosition"/> property.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="ea">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnCursorPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            LinePointSelectionTool cursor = d as LinePointSelectionTool;
            if (cursor == null)
            {
                return;
            }

            cursor.OnCursorPositionChanged((double)ea.OldValue, (double)ea.NewValue);
        }

        /// <summary>
        /// Provides derived classes an opportunity to handle changes to 
        /// the <see cref="CursorPosition"/> property.
        /// </summary>
        /// <param name="oldCursorPosition">The old cursor position.</param>
        /// <param name="newCursorPosition">The new cursor position.</param>
        protected virtual void OnCursorPositionChanged(double oldCursorPosition, double newCursorPosition)
        {
            UpdateUIRepresentation();
        }

        private string pointText;
        /// <summary>
        /// This is the number shown for the point under the mouse, counted from 1; PropertyChanged
        /// fires only when the text actually changes.
        /// </summary>
        public string PointText
        {
            get
            {
                return pointText;
            }
            set
            {
                if (pointText != value)
                {
                    pointText = value;
                    OnPropertyChanged("PointText");
                }
            }
        }

        /// <summary>
        /// Starts hidden and is switched only by MouseEnter and MouseLeave on the plot.
        /// </summary>
        private Visibility cursorVisibility = Visibility.Hidden;
        public Visibility CursorVisibility
        {
            get
            {
                return this.cursorVisibility;
            }
            set
            {
                if (this.cursorVisibility != value)
                {
                    this.cursorVisibility = value;
                    OnPropertyChanged("CursorVisibility");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinePointSelectionTool"/> class.
        /// </summary>
        public LinePointSelectionTool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when this graph gets attached on a plotter.
        /// </summary>
        protected override void OnPlotterAttached()
        {
            base.OnPlotterAttached();
            ((UIElement)Parent).MouseMove         += this.OnPlotterMouseMove;
            ((UIElement)Parent).MouseLeftButtonDown += this.OnPlotterMouseLeftButtonDown;
            ((UIElement)Parent).MouseEnter += this.OnPlotterMouseEnter;
            ((UIElement)Parent).MouseLeave += this.OnPlotterMouseLeave;

            UpdateUIRepresentation();
        }

        /// <summary>
        /// Called when this graph gets detached from a plotter.
        /// </summary>
        protected override void OnPlotterDetaching()
        {
            base.OnPlotterDetaching();
            ((UIElement)Parent).MouseMove -= this.OnPlotterMouseMove;
            ((UIElement)Parent).MouseLeftButtonDown -= this.OnPlotterMouseLeftButtonDown;
            ((UIElement)Parent).MouseEnter -= this.OnPlotterMouseEnter;
            ((UIElement)Parent).MouseLeave -= this.OnPlotterMouseLeave;
        }

        /// <summary>
        /// When overloaded in a derived class, enables the derived class to add post-processing behavior for a change in value of the specified properties.
        /// </summary>
        /// <param name="e">Contains information about the change in value.</param>
        protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e)
        {
            base.OnViewportPropertyChanged(e);
            UpdateUIRepresentation();
        }

        /// <summary>
        /// Handles MouseMove event of the plotter.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">An <see cref="MouseButtonEventArgs"/> instance with event data.</param>
        private void OnPlotterMouseMove(object sender, MouseEventArgs e)
        {
            // The cursor follows the mouse continuously; this path updates the label but never
            // raises PointSelected.
            UpdateCursorPosition(e.GetPosition(this));
        }

        /// <summary>
        /// Handles MouseLeftButtonDown event of the plotter.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">An <see cref="MouseButtonEventArgs"/> instance with event data.</param>
        private void OnPlotterMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(this);

            Plotter2D plotter = Plotter2D; if (plotter == null) return;

            CoordinateTransform t = plotter.Viewport.Transform;
            Point graphPosition = position.ScreenToData(t);

            LinescanView lineView = plotter.Children
                                                    .OfType<LineGraph>()
                                                    .Select(l => l.DataSource)
                                                    .OfType<LinescanView>()
                                                    .FirstOrDefault();
            // A click with no linescan plotted selects nothing and leaves CursorPosition
            // unchanged.
            if (lineView != null)
            {
                var position2 = lineView.Linescan.PositionInfo;
                Point closestPoint = GetClosestDataPoint(lineView, graphPosition.X);

                CursorPosition = closestPoint.X;

                // The index is recomputed from the snapped X, so the segment starts at the point
                // the line is drawn on; the length 1 makes it a single point.
                this.OnPointSelected(new LineSegmentRegion(position2, 
                    GetClosestIndex(lineView, closestPoint.X), 
                    1));
            }
        }

        /// <summary>
        /// Handles MouseEnter event of the plotter.
        /// </summary>
        private void OnPlotterMouseEnter(object sender, MouseEventArgs e)
        {
            CursorVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles MouseLeave event of the plotter.
        /// </summary>
        private void OnPlotterMouseLeave(object sender, MouseEventArgs e)
        {
            CursorVisibility = Visibility.Hidden;
        }


        /// <summary>
        /// Updates the cursor position based on the specified mouse position.
        /// </summary>
        /// <param name="mousePosition">The mouse position.</param>
        private void UpdateCursorPosition(Point mousePosition)
        {
            Plotter2D plotter = Plotter2D; if (plotter == null) return;

            CoordinateTransform t = plotter.Viewport.Transform;
            Point graphPosition = mousePosition.ScreenToData(t);

            LinescanView lineView = plotter.Children
                                                    .OfType<LineGraph>()
                                                    .Select(l => l.DataSource)
                                                    .OfType<LinescanView>()
                                                    .FirstOrDefault();
            if (lineView != null)
            {
                Point closestPoint = GetClosestDataPoint(lineView, graphPosition.X);

                CursorPosition = closestPoint.X;
                // The number is shown one-based, so index 0 appears as point 1.
                PointText = string.Format(System.Globalization.CultureInfo.CurrentCulture, Controls.Properties.Resources.LinePointText, GetClosestIndex(lineView, closestPoint.X) + 1);
            }
            else
            {
                // Without a linescan, PointText keeps its last value.
                CursorPosition = graphPosition.X;
            }
        }

        /// <summary>
        /// Updates the UI representation of the cursor.
        /// </summary>
        private void UpdateUIRepresentation()
        {
            Plotter2D plotter = Plotter2D; if (plotter == null) return;

            // Only the first linescan's point positions the line; with none, the default Point
            // puts it at data X 0.
            Point closestDataPoints = plotter.Children.OfType<LineGraph>()
                                                                   .Select(l => l.DataSource)
                                                                   .OfType<LinescanView>()
                                                                   .ToDictionary(line => line,
                                                                                 line => GetClosestDataPoint(line, CursorPosition))
                                                                   .Values.FirstOrDefault();


            CoordinateTransform t = plotter.Viewport.Transform;
            Canvas.SetLeft(cursorLine, closestDataPoints.DataToScreen(t).X - cursorLine.StrokeThickness / 2);
        }

        /// <summary>
        /// Maps a data X to the nearest point index along the scan, then returns that point's own X
        /// with its measured value as Y.
        /// </summary>
        private static Point GetClosestDataPoint(LinescanView lineView, double xPosition)
        {
            LinescanData data = lineView.Linescan;
            ILinescanPositionInfo position = data.PositionInfo;

            // Without an acquisition area, the scan length is used unscaled.
            double adjustmentFactor = 1.0;
            if (data.AcquisitionArea != null)
            {
                adjustmentFactor = data.AcquisitionArea.FullScaleDeflectionmm;
            }

            double length = (position.End-position.Start).Length * adjustmentFactor * 1000;


            // Example: length 1000, 101 points and X 237 give 237 / 1000 * 100 = 23.7, which
            // rounds to index 24. Math.Round rounds halves to even, so 22.5 gives 22.
            int index = (int)Math.Round((xPosition / length) * (position.NumberOfPoints - 1));
            // Positions left of the start or beyond the end snap to the first or last point.
            index = Math.Max(index, 0);
            index = Math.Min(index, (position.NumberOfPoints - 1));

            // The X comes from the point's idealised location, not from the mouse, so the cursor
            // lands exactly on a sample.
            double offset = (position.GetIdealisedPointLocation(index) - position.Start).Length * adjustmentFactor * 1000;
            float value = data.GetPixelValue(index);
            return new Point(offset, value);
        }

        /// <summary>
        /// This must use the same mapping as GetClosestDataPoint; if the two differ, the label and
        /// the selected segment refer to a different point than the one drawn.
        /// </summary>
        private static int GetClosestIndex(LinescanView lineView, double xPosition)
        {
            LinescanData data = lineView.Linescan;
            ILinescanPositionInfo position = data.PositionInfo;

            double adjustmentFactor = 1.0;
            if (data.AcquisitionArea != null)
            {
                adjustmentFactor = data.AcquisitionArea.FullScaleDeflectionmm;
            }

            double length = (position.End-position.Start).Length * adjustmentFactor * 1000;


            int index = (int)Math.Round((xPosition / length) * (position.NumberOfPoints - 1));
            return Math.Min(Math.Max(index, 0), (position.NumberOfPoints - 1));
        }

        private void OnPointSelected(LineSegmentRegion region)
        {
            // With no subscribers, nothing happens.
            if (this.PointSelected != null)
            {
                this.PointSelected(this, new LinePointSelectedEventArgs(region));
            }

        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // PointText, CursorVisibility and PointSelected subscribers are not copied, so the
            // clone starts hidden with no text. The nested initializer sets properties on the
            // existing Line.
            var cursor = new LinePointSelectionTool()
            {
                CursorPosition = this.CursorPosition,

                cursorLine =
                    {
                        X1 = cursorLine.X1,
                        X2 = cursorLine.X2,
                        Y1 = cursorLine.Y1,
                        Y2 = cursorLine.Y2,
                        Visibility = cursorLine.Visibility
                    }
            };

            // Attached Canvas positions are copied separately from the initializer.
            Canvas.SetLeft(cursor.cursorLine, Canvas.GetLeft(cursorLine));
            Canvas.SetRight(cursor.cursorLine, Canvas.GetRight(cursorLine));
            Canvas.SetTop(cursor.cursorLine, Canvas.GetTop(cursorLine));
            Canvas.SetBottom(cursor.cursorLine, Canvas.GetBottom(cursorLine));
            
            return cursor;
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously on the calling thread before the property setter returns.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
