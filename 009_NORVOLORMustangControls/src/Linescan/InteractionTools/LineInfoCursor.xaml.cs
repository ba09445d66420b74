using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using NORVOLOR.Mustang.Data.Linescan;

namespace NORVOLOR.Mustang.Controls.Linescan.InteractionTools
{
    /// <summary>
    /// Represents an interactive vertical cursor on a plot of a <see cref="LinescanView"/> showing position of the line scan.
    /// </summary>
    public partial class LineInfoCursor : ContentGraph, ICloneable
    {
        /// <summary>
        /// Gets or sets the position of the cursor.
        /// </summary>
        public double CursorPosition
        {
            // The position is in data X units of the plot, not screen pixels; a click stores the X
            // of the snapped data point.
            get { return (double)GetValue(CursorPositionProperty); }
            set { SetValue(CursorPositionProperty, value); }
        }

        /// <summary>
        /// The dependency property that backs the <see cref="CursorPosition"/> property.
        /// </summary>
        public static readonly DependencyProperty CursorPositionProperty =
            DependencyProperty.Register("CursorPosition",
                                typeof(double), typeof(LineInfoCursor),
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
            LineInfoCursor cursor = d as LineInfoCursor;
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
            // Every change, whether from a click or a two-way binding, moves the line and rebuilds
            // the detail list.
            UpdateUIRepresentation();
        }

        /// <summary>
        /// Gets the detail items shown in the information box for the cursor.
        /// </summary>
        /// <value>The detail items.</value>
        public ObservableCollection<InfoCursorDetailItem> DetailItems
        {
            get { return (ObservableCollection<InfoCursorDetailItem>)GetValue(DetailItemsProperty); }
        }

        /// <summary>
        /// Sets the value of the <see cref="DetailItems"/> property.
        /// </summary>
        /// <param name="value">The value to set.</param>
        protected void SetDetailItems(ObservableCollection<InfoCursorDetailItem> value)
        {
            SetValue(DetailItemsPropertyKey, value);
        }

        /// <summary>
        /// Only this class and derived classes can replace the collection, through SetDetailItems;
        /// outside code sees the property as read-only.
        /// </summary>
        private static readonly DependencyPropertyKey DetailItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("DetailItems",
                typeof(ObservableCollection<InfoCursorDetailItem>), typeof(LineInfoCursor),
                                    new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DetailItems"/> dependency property.
        /// This property is read-only.
        /// </summary>
        public static readonly DependencyProperty DetailItemsProperty = DetailItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineInfoCursor"/> class.
        /// </summary>
        public LineInfoCursor()
        {
            InitializeComponent();

            // The registered default is null, so the collection must exist before the first
            // UpdateUIRepresentation, which clears and refills it.
            SetDetailItems(new ObservableCollection<InfoCursorDetailItem>());
        }

        /// <summary>
        /// Called when this graph gets attached on a plotter.
        /// </summary>
        protected override void OnPlotterAttached()
        {
            // Subscribing on the parent catches clicks anywhere on the plot area; detaching must
            // unsubscribe from the same parent.
            base.OnPlotterAttached();
            (Parent as UIElement).MouseLeftButtonDown += OnPlotterMouseLeftButtonDown;

            UpdateUIRepresentation();
        }

        /// <summary>
        /// Called when this graph gets detached from a plotter.
        /// </summary>
        protected override void OnPlotterDetaching()
        {
            base.OnPlotterDetaching();
            (Parent as UIElement).MouseLeftButtonDown -= OnPlotterMouseLeftButtonDown;
        }

        /// <summary>
        /// When overloaded in a derived class, enables the derived class to add post-processing behavior for a change in value of the specified properties.
        /// </summary>
        /// <param name="e">Contains information about the change in value.</param>
        protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e)
        {
            base.OnViewportPropertyChanged(e);
            // Panning or zooming changes where the same data X lands on screen, so the line is
            // placed again.
            UpdateUIRepresentation();
        }

        /// <summary>
        /// Handles MouseLeftButtonDown event of the plotter.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">An <see cref="MouseButtonEventArgs"/> instance with event data.</param>
        private void OnPlotterMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            UpdateCursorPosition(e.GetPosition(this));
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

            // Only the first linescan drives snapping; the other scans are only listed in the
            // detail items.
            LinescanView lineView = plotter.Children
                                                    .OfType<LineGraph>()
                                                    .Select(l => l.DataSource)
                                                    .OfType<LinescanView>()
                                                    .FirstOrDefault();
            if (lineView != null)
            {
                // Snapping puts the cursor on a measured X instead of the raw click X, so every
                // listed value belongs to a real sample.
                Point closestPoint = lineView.Linescan.GetClosestDataPointFromXPosition(graphPosition.X);

                CursorPosition = closestPoint.X;
            }
            else
            {
                // With no linescan plotted, the cursor stays on the unsnapped click position.
                CursorPosition = graphPosition.X;
            }
        }

        /// <summary>
        /// Updates the UI representation of the cursor.
        /// </summary>
        private void UpdateUIRepresentation()
        {
            Plotter2D plotter = Plotter2D; if (plotter == null) return;

            // There is one entry per plotted linescan; a LinescanView shown by two line graphs
            // would be a duplicate key and make ToDictionary throw.
            Dictionary<LinescanView, Point> closestDataPoints = plotter.Children.OfType<LineGraph>()
                                                                   .Select(l => l.DataSource)
                                                                   .OfType<LinescanView>()
                                                                   .ToDictionary(linscanView => linscanView,
                                                                                 linscanView => linscanView.Linescan.GetClosestDataPointFromXPosition(CursorPosition));
            // With no linescan this is the default Point, so the line is drawn at data X 0.
            Point firstData = closestDataPoints.Values.FirstOrDefault();


            CoordinateTransform t = plotter.Viewport.Transform;
            // Half the stroke thickness is subtracted so the line is centred on the data X rather
            // than starting at it.
            Canvas.SetLeft(cursorLine, firstData.DataToScreen(t).X - cursorLine.StrokeThickness / 2);

            // The list is rebuilt from scratch each time, so it never keeps items for scans that
            // are no longer on the plot.
            DetailItems.Clear();
            foreach (KeyValuePair<LinescanView, Point> keyValuePair in closestDataPoints)
            {
                var item = new InfoCursorDetailItem();
                item.DataValue = keyValuePair.Value;
                item.LinePen = keyValuePair.Key.LinePen;
                item.LinescanData = keyValuePair.Key.Linescan;

                DetailItems.Add(item);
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
            // The nested initializer sets properties on the Line created by InitializeComponent;
            // it does not replace the field.
            var cursor = new LineInfoCursor()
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

            // Attached Canvas positions are not part of the initializer and are copied separately.
            Canvas.SetLeft(cursor.cursorLine, Canvas.GetLeft(cursorLine));
            Canvas.SetRight(cursor.cursorLine, Canvas.GetRight(cursorLine));
            Canvas.SetTop(cursor.cursorLine, Canvas.GetTop(cursorLine));
            Canvas.SetBottom(cursor.cursorLine, Canvas.GetBottom(cursorLine));

            // This is a new collection, so clearing either cursor's list leaves the other's
            // unchanged.
            cursor.SetDetailItems(new ObservableCollection<InfoCursorDetailItem>(DetailItems.ToList()));

            return cursor;
        }

        #endregion
    }
}
