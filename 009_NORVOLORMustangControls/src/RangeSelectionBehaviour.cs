/*
 * Lets a user drag out new value ranges on a Plotter2D chart, and mirrors a bound collection of
 * ISelectableRange items as AdjustableRange children of the plotter. Pressing the left button on
 * empty chart space starts a drag. Moving the mouse grows a temporary highlight. Releasing the
 * button orders the two edges, clamps them to MinimumValue..MaximumValue and passes them to
 * RangeCreatedCommand. Ranges must be enumerable and raise collection-change notifications. Each
 * item gets a UI range with two-way bindings and an IsSelected subscription, both kept in
 * dictionaries keyed by the data item. SelectedRange and the items' IsSelected flags are kept in
 * step, so selecting one range deselects the previously selected one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Xaml.Behaviors;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.ReactiveExtensions;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive;
using Microsoft.Research.DynamicDataDisplay.Charts;
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Derived classes build the concrete range and highlight visuals and map a pointer position to
    /// the highlight's moving edge; the base class handles the mouse, collection and selection
    /// bookkeeping.
    /// </summary>
    public abstract class RangeSelectionBehaviour : Behavior<Plotter2D>
    {
        /// <summary>
        /// Receives a Point whose X is the lower and Y the upper clamped bound of a finished drag;
        /// while it is null, a drag ends without creating anything.
        /// </summary>
        public static readonly DependencyProperty RangeCreatedCommandProperty =
            DependencyProperty.Register("RangeCreatedCommand", typeof(ICommand), typeof(RangeSelectionBehaviour),
                new PropertyMetadata(null));
        
        /// <summary>
        /// Typed as object. Null or a non-enumerable value clears the chart. An enumerable that
        /// does not also implement INotifyCollectionChanged throws InvalidOperationException when
        /// synchronised.
        /// </summary>
        public static readonly DependencyProperty RangesProperty =
            DependencyProperty.Register("Ranges", typeof(object), typeof(RangeSelectionBehaviour), 
                new PropertyMetadata(null, OnRangesPropertyChanged));

        /// <summary>
        /// Two-way by default. It is set when an item's IsSelected turns true, and setting it from
        /// outside selects that item and deselects the others.
        /// </summary>
        public static readonly DependencyProperty SelectedRangeProperty =
            DependencyProperty.Register("SelectedRange", typeof(ISelectableRange), typeof(RangeSelectionBehaviour), 
                new FrameworkPropertyMetadata(null, 
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedRangePropertyChanged));

        /// <summary>
        /// Lower clamp for drag results and initial range edges, and bound two-way into every UI
        /// range's MinimumValue.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue", typeof(double), typeof(RangeSelectionBehaviour), 
                new PropertyMetadata(0.0));

        /// <summary>
        /// Upper clamp, bound the same way; with both bounds left at 0.0, a drag from 2 to 5 yields
        /// (2, 0), so it must be set above MinimumValue before use.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(double), typeof(RangeSelectionBehaviour), 
                new PropertyMetadata(0.0));

        /// <summary>
        /// Checked only when the left button goes down; when false, clicks on empty space start no
        /// drag.
        /// </summary>
        public static readonly DependencyProperty CanCreateRangesProperty =
            DependencyProperty.Register("CanCreateRanges", typeof(bool), typeof(RangeSelectionBehaviour), 
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Read when each UI range is built and copied to its CanSelect; when true, the new range
        /// is also selected right after being added.
        /// </summary>
        public static readonly DependencyProperty EnableSelectionProperty =
            DependencyProperty.Register("EnableSelection", typeof(bool), typeof(RangeSelectionBehaviour),
                new PropertyMetadata(true));

        /// <summary>
        /// Read when each UI range is built and copied to its CanInteract.
        /// </summary>
        public static readonly DependencyProperty CanInteractWithRangesProperty =
            DependencyProperty.Register("CanInteractWithRanges", typeof(bool), typeof(RangeSelectionBehaviour),
                new PropertyMetadata(true));

        /// <summary>
        /// Read when each UI range is built and copied to its DefaultCursor; null by default.
        /// </summary>
        public static readonly DependencyProperty DefaultCursorProperty =
            DependencyProperty.Register("DefaultCursor", typeof(Cursor), typeof(RangeSelectionBehaviour), 
                new PropertyMetadata(null));

        /// <summary>
        /// True from a left button down on empty space until the next mouse up.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Drag start, already converted to data coordinates; passed to CreateRangeHighlight.
        /// </summary>
        private Point newRangeStartingPoint;
        /// <summary>
        /// Temporary yellow highlight, created on the first mouse move of a drag and removed and
        /// nulled on mouse up.
        /// </summary>
        private Microsoft.Research.DynamicDataDisplay.Charts.RangeHighlight draggingRange;
        /// <summary>
        /// Weak subscription to the Ranges collection's change events, replaced on each
        /// synchronisation.
        /// </summary>
        private IDisposable rangesSubscription;
        /// <summary>
        /// Set while OnSelectedRangeChanged rewrites IsSelected flags, so that OnSelectionChanged
        /// ignores those writes.
        /// </summary>
        private bool ignoreSelectionChanges;

        /// <summary>
        /// Maps each data item to its UI range; also serves as the duplicate check in
        /// AddRangeToGraph.
        /// </summary>
        private readonly IDictionary<ISelectableRange, AdjustableRange> uiRangesByDataRanges = 
            new Dictionary<ISelectableRange, AdjustableRange>();

        /// <summary>
        /// Keyed by the data item, not the UI range, with the same keys as uiRangesByDataRanges;
        /// holds each item's IsSelected subscription.
        /// </summary>
        private readonly IDictionary<ISelectableRange, IDisposable> subscriptionsByAdjustableRange = 
            new Dictionary<ISelectableRange, IDisposable>();

        public ICommand RangeCreatedCommand
        {
            get => (ICommand)GetValue(RangeCreatedCommandProperty);
            set => SetValue(RangeCreatedCommandProperty, value);
        }

        public ISelectableRange SelectedRange
        {
            get => (ISelectableRange)GetValue(SelectedRangeProperty);
            set => SetValue(SelectedRangeProperty, value);
        }

        public object Ranges
        {
            get => GetValue(RangesProperty);
            set => SetValue(RangesProperty, value);
        }

        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public bool CanCreateRanges
        {
            get => (bool)GetValue(CanCreateRangesProperty);
            set => SetValue(CanCreateRangesProperty, value);
        }

        public bool EnableSelection
        {
            get => (bool)GetValue(EnableSelectionProperty);
            set => SetValue(EnableSelectionProperty, value);
        }

        public bool CanInteractWithRanges
        {
            get => (bool)GetValue(CanInteractWithRangesProperty);
            set => SetValue(CanInteractWithRangesProperty, value);
        }

        public Cursor DefaultCursor
        {
            get => (Cursor)GetValue(DefaultCursorProperty);
            set => SetValue(DefaultCursorProperty, value);
        }

        /// <summary>
        /// Builds the UI range for one data item; value1 and value2 arrive already ordered and
        /// clamped to minimum..maximum, and dataContext is the data item itself.
        /// </summary>
        protected abstract AdjustableRange CreateRange(
            double value1, 
            double value2, 
            Brush fill, 
            object dataContext,
            double minimum,
            double maximum);

        /// <summary>
        /// Builds the drag highlight anchored at the data-space start point; the caller adds it to
        /// the plotter.
        /// </summary>
        protected abstract Microsoft.Research.DynamicDataDisplay.Charts.RangeHighlight CreateRangeHighlight(
            Point startingPoint,
            SolidColorBrush fill);

        /// <summary>
        /// Maps the current data-space pointer position to the highlight's moving edge, which
        /// becomes its Value2.
        /// </summary>
        protected abstract double GetRangeHighlightExtent(Point newScreenPoint);

        /// <summary>
        /// Hook for a mouse up that created no range; it runs after the highlight is cleared and
        /// before mouse capture is released.
        /// </summary>
        protected virtual void OnMouseUpAlternativeAction(Plotter2D plotter, MouseEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Synchronises at once, so ranges bound before attachment appear.
        /// </summary>
        protected override void OnAttached()
        {
            var plotter = AssociatedObject;
            if (plotter != null)
            {
                plotter.MouseLeftButtonDown += OnAssociatedObjectMouseLeftButtonDown;
                plotter.MouseUp += OnAssociatedObjectMouseUp;
                plotter.MouseMove += OnAssociatedObjectMouseMove;

                SynchronizeExistingRanges(plotter);
            }
        }

        protected override void OnDetaching()
        {
            var plotter = AssociatedObject;
            if (plotter != null)
            {
                plotter.MouseLeftButtonDown -= OnAssociatedObjectMouseLeftButtonDown;
                plotter.MouseUp -= OnAssociatedObjectMouseUp;
                plotter.MouseMove -= OnAssociatedObjectMouseMove;

                // Passing true also drops the Ranges collection subscription, so later collection
                // changes no longer reach a detached behaviour.
                ClearExistingRanges(plotter, true);
            }
        }

        private void OnAssociatedObjectMouseMove(object sender, MouseEventArgs e)
        {
            if (!(sender is Plotter2D plotter))
            {
                return;
            }

            if (!isDragging)
            {
                return;
            }

            // The highlight is created lazily, so a click without movement leaves draggingRange
            // null and mouse up treats it as no drag.
            if (draggingRange == null)
            {
                draggingRange = CreateRangeHighlight(newRangeStartingPoint, Brushes.Yellow);

                plotter.Children.Add(draggingRange);
            }

            // Position is taken relative to CentralGrid, then mapped through the plotter transform
            // into data coordinates.
            var newPosition = e.GetPosition(plotter.CentralGrid);
            var newScreenPoint = newPosition.ScreenToData(plotter.Transform);

            var value = GetRangeHighlightExtent(newScreenPoint);

            draggingRange.Value2 = value;
        }

        private void OnAssociatedObjectMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Plotter2D plotter))
            {
                return;
            }

            // Ends any drag that cannot produce a range (no drag, no movement or no command) and
            // resets drag state and capture either way.
            if (!isDragging || draggingRange == null || RangeCreatedCommand == null)
            {
                isDragging = false;
                
                plotter.Children.Remove(draggingRange);
                draggingRange = null;

                OnMouseUpAlternativeAction(plotter, e);

                plotter.ReleaseMouseCapture();

                return;
            }

            plotter.Children.Remove(draggingRange);
            isDragging = false;

            var min = MinimumValue;
            var max = MaximumValue;

            // Orders the edges, then clamps them: edges 7 and 3 with bounds 0..5 give value1 3 and
            // value2 5.
            var value1 = Math.Max(min, Math.Min(draggingRange.Value1, draggingRange.Value2));
            var value2 = Math.Min(max, Math.Max(draggingRange.Value1, draggingRange.Value2));

            // The Point carries a value pair, not a position.
            RangeCreatedCommand.Execute(new Point(value1, value2));

            draggingRange = null;

            plotter.ReleaseMouseCapture();
        }

        private void OnAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Plotter2D plotter))
            {
                return;
            }

            // Capture is taken before the hit test, so even a click on an existing range is
            // followed by a mouse up that releases it.
            plotter.CaptureMouse();

            var clickedPosition = e.GetPosition(plotter.CentralGrid);
            var screenPoint = clickedPosition.ScreenToData(plotter.Transform);

            // A click over an existing range, or at an X within its Value1..Value2, is left to
            // that range and starts no drag; the interval test only matches when Value1 is not
            // above Value2.
            foreach (var adjustableRange in plotter.Children.OfType<AdjustableRange>())
            {
                if (adjustableRange.IsMouseOver || adjustableRange.Value1 <= screenPoint.X && adjustableRange.Value2 >= screenPoint.X)
                {
                    return;
                }
            }

            if (!CanCreateRanges)
            {
                return;
            }

            isDragging = true;
            newRangeStartingPoint = screenPoint;
        }

        private static void OnRangesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RangeSelectionBehaviour behaviour))
            {
                return;
            }

            behaviour.OnRangesChanged();
        }

        private static void OnSelectedRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RangeSelectionBehaviour behaviour))
            {
                return;
            }

            behaviour.OnSelectedRangeChanged();
        }

        private void OnRangesChanged()
        {
            var plotter = AssociatedObject;
            if (plotter == null)
            {
                return;
            }

            SynchronizeExistingRanges(plotter);
        }

        /// <summary>
        /// Removes every tracked UI range from the plotter, disposes each per-item subscription and
        /// empties both dictionaries.
        /// </summary>
        private void ClearExistingRanges(Plotter2D plotter, bool unsubscribeRangesCollection)
        {
            // On a Reset the collection subscription is kept, so later Add events still arrive; it
            // is dropped only when Ranges changes or on detach.
            if (unsubscribeRangesCollection && rangesSubscription != null)
            {
                rangesSubscription.Dispose();
                rangesSubscription = null;
            }

            foreach (var range in uiRangesByDataRanges.Values)
            {
                plotter.Children.Remove(range);
            }

            foreach (var subscription in subscriptionsByAdjustableRange.Values)
            {
                subscription.Dispose();
            }

            subscriptionsByAdjustableRange.Clear();
            uiRangesByDataRanges.Clear();
        }

        /// <summary>
        /// Rebuilds from scratch: validates Ranges, clears everything, subscribes to the collection
        /// and adds each ISelectableRange item, skipping items of other types.
        /// </summary>
        private void SynchronizeExistingRanges(Plotter2D plotter)
        {
            var inpc = Ranges as IEnumerable;
            if (inpc == null)
            {
                ClearExistingRanges(plotter, true);
                return;
            }

            var rangesCollection = Ranges as INotifyCollectionChanged;
            if (rangesCollection == null)
            {
                throw new InvalidOperationException("Ranges collection must implement INotifyCollectionChanged");
            }

            ClearExistingRanges(plotter, true);

            // Subscribes only after the clear, so the previous collection's subscription has
            // already been disposed.
            rangesSubscription = 
                rangesCollection.FromWeakCollectionChangedPattern().Subscribe(OnRangesCollectionChanged);

            var elements = inpc.OfType<ISelectableRange>();
            foreach (var range in elements)
            {
                AddRangeToGraph(range, plotter);
            }
        }

        /// <summary>
        /// Reset only clears the UI ranges without re-reading the collection; Add and Remove are
        /// applied item by item, and other actions leave the chart unchanged.
        /// </summary>
        private void OnRangesCollectionChanged(EventPattern<NotifyCollectionChangedEventArgs> args)
        {
            var plotter = AssociatedObject;
            if (plotter == null)
            {
                return;
            }

            var newItems = args.EventArgs.NewItems;
            var oldItems = args.EventArgs.OldItems;

            if (args.EventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearExistingRanges(plotter, false);

                return;
            }

            if (args.EventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                var ranges = newItems.OfType<ISelectableRange>();
                foreach (var range in ranges)
                {
                    AddRangeToGraph(range, plotter);
                }
            }
            else if (args.EventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                var ranges = oldItems.OfType<ISelectableRange>();
                foreach (var range in ranges)
                {
                    RemoveRangeFromGraph(plotter, range);
                }
            }
        }

        /// <summary>
        /// A data item that is already tracked is ignored, so a repeated Add notification does not
        /// duplicate its UI range.
        /// </summary>
        private void AddRangeToGraph(ISelectableRange range, Plotter2D plotter)
        {
            if (uiRangesByDataRanges.ContainsKey(range))
            {
                return;
            }

            var min = MinimumValue;
            var max = MaximumValue;

            // Same order-and-clamp as a finished drag, applied to the initial edges.
            var value1 = Math.Max(min, Math.Min(range.LowerLevel, range.UpperLevel));
            var value2 = Math.Min(max, Math.Max(range.LowerLevel, range.UpperLevel));

            var fillBrush = new SolidColorBrush
            {
                Color = range.Color
            };

            var adjustableRange = CreateRange(value1, value2, fillBrush, range, min, max);

            var selectable = EnableSelection;

            adjustableRange.CanSelect = selectable;
            adjustableRange.CanInteract = CanInteractWithRanges;
            adjustableRange.DefaultCursor = DefaultCursor;

            // Two-way bindings tie the UI range to the data item: Color to Fill through a
            // converter, LowerLevel and UpperLevel to Value1 and Value2, and IsSelected.
            // MinimumValue and MaximumValue follow this behaviour.
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(ISelectableRange.Color)),
                Converter = new ColorToBrushConverter(),
                Source = range,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.FillProperty, binding);

            binding = new Binding
            {
                Path = new PropertyPath(nameof(ISelectableRange.LowerLevel)),
                Source = range,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.Value1Property, binding);

            binding = new Binding
            {
                Path = new PropertyPath(nameof(ISelectableRange.UpperLevel)),
                Source = range,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.Value2Property, binding);

            binding = new Binding
            {
                Path = new PropertyPath(nameof(MinimumValue)),
                Source = this,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.MinimumValueProperty, binding);

            binding = new Binding
            {
                Path = new PropertyPath(nameof(MaximumValue)),
                Source = this,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.MaximumValueProperty, binding);

            binding = new Binding
            {
                Path = new PropertyPath(nameof(ISelectableRange.IsSelected)),
                Source = range,
                Mode = BindingMode.TwoWay
            };

            adjustableRange.SetBinding(AdjustableRange.IsSelectedProperty, binding);

            // A weak subscription to IsSelected alone, so SelectedRange follows selections made on
            // the item or through its UI binding.
            var subscription = range
                .FromWeakPropertyChangedPattern()
                .WherePropertyIs(nameof(ISelectableRange.IsSelected))
                .Subscribe(OnSelectionChanged);

            // Both dictionaries receive the same key before the UI range joins the plotter.
            uiRangesByDataRanges.Add(range, adjustableRange);
            subscriptionsByAdjustableRange.Add(range, subscription);

            plotter.Children.Add(adjustableRange);

            // The selection reaches the data item through the two-way binding, and the item's
            // notification then makes it SelectedRange and deselects the previous one.
            if (selectable)
            {
                adjustableRange.IsSelected = true;
            }
        }

        /// <summary>
        /// The UI range and the subscription are looked up separately, so an item with only one of
        /// them tracked is still cleaned up.
        /// </summary>
        private void RemoveRangeFromGraph(Plotter2D plotter, ISelectableRange oldSelectableRange)
        {
            if (uiRangesByDataRanges.TryGetValue(oldSelectableRange, out var adjustableRange))
            {
                uiRangesByDataRanges.Remove(oldSelectableRange);
                plotter.Children.Remove(adjustableRange);
            }

            if (subscriptionsByAdjustableRange.TryGetValue(oldSelectableRange, out var subscription))
            {
                subscriptionsByAdjustableRange.Remove(oldSelectableRange);
                subscription.Dispose();
            }
        }

        /// <summary>
        /// Reacts only when an item becomes selected: the previous SelectedRange is deselected and
        /// replaced. The nested notification from that deselection returns early because that item
        /// is no longer selected.
        /// </summary>
        private void OnSelectionChanged(EventPattern<PropertyChangedEventArgs> args)
        {
            if (ignoreSelectionChanges)
            {
                return;
            }

            var selectable = args.Sender as ISelectableRange;
            if (selectable.IsSelected)
            {
                if (SelectedRange != null && SelectedRange != selectable)
                {
                    SelectedRange.IsSelected = false;
                }

                SelectedRange = selectable;
            }
        }

        /// <summary>
        /// Acts only when SelectedRange is set to an item that is not yet selected. It deselects
        /// every tracked item and then selects the new one, with OnSelectionChanged muted
        /// meanwhile. When the change came from OnSelectionChanged, the item is already selected
        /// and nothing happens.
        /// </summary>
        private void OnSelectedRangeChanged()
        {
            if (SelectedRange != null && !SelectedRange.IsSelected)
            {
                ignoreSelectionChanges = true;

                foreach (var range in uiRangesByDataRanges.Keys)
                {
                    range.IsSelected = false;
                }

                SelectedRange.IsSelected = true;
                ignoreSelectionChanges = false;
            }
        }
    }
}
