/*
 * An attached behaviour for a Plotter2D that turns each ISelectablePoint in Points into an
 * AdjustableHorizontalPoint child. Each child's Level is bound two-way to its data point, and the
 * behaviour's MinimumValue and MaximumValue are pushed onto every such child. Points has no change
 * callback; the children are built from it only in OnAttached. Bound changes are propagated at any
 * time while attached.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Xaml.Behaviors;
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls
{
    public class HorizontalPointSelectionBehaviour : Behavior<Plotter2D>
    {
        /// <summary>
        /// Keyed by data point. Adding the same point twice throws on Add.
        /// </summary>
        readonly System.Collections.Generic.IDictionary<ISelectablePoint, AdjustableHorizontalPoint> uiPointsByDataPoints =
            new System.Collections.Generic.Dictionary<ISelectablePoint, AdjustableHorizontalPoint>();

        public System.Collections.Generic.IEnumerable<ISelectablePoint> Points
        {
            get
            {
                return (System.Collections.Generic.IEnumerable<ISelectablePoint>) GetValue(PointsProperty);
            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(nameof(Points), typeof (System.Collections.Generic.IEnumerable<ISelectablePoint>),
                typeof (HorizontalPointSelectionBehaviour), new PropertyMetadata(null));

        public double MinimumValue
        {
            get { return (double) GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register(nameof(MinimumValue), typeof (double), typeof (HorizontalPointSelectionBehaviour),
                new PropertyMetadata(0.0, OnMinimumValuePropertyChanged));

        public double MaximumValue
        {
            get { return (double) GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register(nameof(MaximumValue), typeof (double), typeof (HorizontalPointSelectionBehaviour),
                new PropertyMetadata(0.0, OnMaximumValuePropertyChanged));

        protected override void OnAttached()
        {
            SynchronizeExistingRanges();
        }

        protected override void OnDetaching()
        {
        }

        void SynchronizeExistingRanges()
        {
            Plotter2D plotter = AssociatedObject;
            if (plotter == null)
            {
                return;
            }

            // Removes any AdjustableHorizontalPoint already on the plotter, even ones this
            // behaviour did not create. The ToList snapshot avoids modifying the collection while
            // enumerating it.
            foreach (
                AdjustableHorizontalPoint existingPoint in plotter.Children.OfType<AdjustableHorizontalPoint>().ToList())
            {
                plotter.Children.Remove(existingPoint);
            }

            uiPointsByDataPoints.Clear();

            if (Points != null)
            {
                foreach (ISelectablePoint point in Points)
                {
                    AddPointToGraph(point, plotter);
                }
            }
        }

        void AddPointToGraph(ISelectablePoint point, Plotter2D plotter)
        {
            // Bounds are set before the binding, so the point's incoming Level is clamped against
            // them as soon as the binding applies.
            var graphPoint = new AdjustableHorizontalPoint()
            {
                DataContext = point,
                Fill = new System.Windows.Media.SolidColorBrush(point.Color),
                MinimumValue = MinimumValue,
                MaximumValue = MaximumValue
            };

            // Because the binding is two-way, drags on the plot are written back to the data
            // point's Level.
            var binding = new Binding()
            {
                Path = new PropertyPath(nameof(ISelectablePoint.Level)),
                Source = point,
                Mode = BindingMode.TwoWay
            };

            graphPoint.SetBinding(AdjustableHorizontalPoint.LevelProperty, binding);
            uiPointsByDataPoints.Add(point, graphPoint);
            plotter.Children.Add(graphPoint);
        }

        static void OnMinimumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (d is HorizontalPointSelectionBehaviour selectionBehaviour)
            {
                selectionBehaviour.RefreshMinimumValue();
            }
        }

        static void OnMaximumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (d is HorizontalPointSelectionBehaviour selectionBehaviour)
            {
                selectionBehaviour.RefreshMaximumValue();
            }
        }

        /// <summary>
        /// Pushes the new minimum to every AdjustableHorizontalPoint on the plotter. Each point
        /// then re-clamps its own Level.
        /// </summary>
        void RefreshMinimumValue()
        {
            Plotter2D plotter = AssociatedObject;
            if (plotter == null)
            {
                return;
            }

            foreach (AdjustableHorizontalPoint existingPoint in plotter.Children.OfType<AdjustableHorizontalPoint>().ToList())
            {
                existingPoint.MinimumValue = MinimumValue;
            }
        }

        /// <summary>
        /// Does the same as RefreshMinimumValue, for the maximum.
        /// </summary>
        void RefreshMaximumValue()
        {
            Plotter2D plotter = AssociatedObject;
            if (plotter == null)
            {
                return;
            }

            foreach (AdjustableHorizontalPoint existingPoint in plotter.Children.OfType<AdjustableHorizontalPoint>().ToList())
            {
                existingPoint.MaximumValue = MaximumValue;
            }
        }
    }
}
