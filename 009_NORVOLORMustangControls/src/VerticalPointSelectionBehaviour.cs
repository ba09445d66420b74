/*
 * Places one draggable AdjustableVerticalPoint marker on a Plotter2D for each item in Points. Each
 * marker is colored from its point's Color, and its Level is bound two-way to the point's Level
 * property. Markers are built only when the behaviour attaches: existing AdjustableVerticalPoint
 * children are removed, the lookup map is cleared, and then new markers are added. MinimumValue
 * and MaximumValue are copied into each marker when it is created, and are pushed again to every
 * AdjustableVerticalPoint child whenever either value changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Xaml.Behaviors;
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls
{
  public class VerticalPointSelectionBehaviour : Behavior<Plotter2D>
  {
    /// <summary>
    /// Has no change callback, so it is read only by SynchronizeExistingRanges, which runs when the
    /// behaviour attaches.
    /// </summary>
    public static readonly DependencyProperty PointsProperty =
      DependencyProperty.Register("Points", typeof(IEnumerable<ISelectablePoint>), typeof(VerticalPointSelectionBehaviour), new PropertyMetadata(null));

    /// <summary>
    /// Whenever this changes, the callback copies the new value into every marker already on the
    /// plotter; markers created later pick it up in AddPointToGraph.
    /// </summary>
    public static readonly DependencyProperty MinimumValueProperty =
      DependencyProperty.Register("MinimumValue", typeof(double), typeof(VerticalPointSelectionBehaviour), new PropertyMetadata(0.0d, OnMinimumValuePropertyChanged));

    public static readonly DependencyProperty MaximumValueProperty =
      DependencyProperty.Register("MaximumValue", typeof(double), typeof(VerticalPointSelectionBehaviour), new PropertyMetadata(0.0d, OnMaximumValuePropertyChanged));

    /// <summary>
    /// Add throws if Points contains the same point twice. It is emptied whenever the markers are
    /// rebuilt.
    /// </summary>
    private readonly IDictionary<ISelectablePoint, AdjustableVerticalPoint> uiPointsByDataPoints = new Dictionary<ISelectablePoint, AdjustableVerticalPoint>();

    public IEnumerable<ISelectablePoint> Points
    {
      get => (IEnumerable<ISelectablePoint>) GetValue(PointsProperty);
      set => SetValue(PointsProperty, value);
    }

    public double MinimumValue
    {
      get => (double) GetValue(MinimumValueProperty);
      set => SetValue(MinimumValueProperty, value);
    }

    public double MaximumValue
    {
      get => (double) GetValue(MaximumValueProperty);
      set => SetValue(MaximumValueProperty, value);
    }

    /// <summary>
    /// AssociatedObject is set by this point, so the markers for the current Points are built right
    /// away.
    /// </summary>
    protected override void OnAttached()
    {
      SynchronizeExistingRanges();
    }

    protected override void OnDetaching()
    {
      // intentionally left empty
    }

    private void SynchronizeExistingRanges()
    {
      var plotter = AssociatedObject;

      if (plotter == null)
      {
        return;
      }

      // ToArray takes a snapshot first, because removing from Children while enumerating it would
      // invalidate the enumerator. Every AdjustableVerticalPoint child is removed, not only those
      // recorded in the map.
      foreach (var point in plotter.Children.OfType<AdjustableVerticalPoint>().ToArray())
      {
        plotter.Children.Remove(point);
      }

      uiPointsByDataPoints.Clear();

      if (Points != null)
      {
        foreach (var point in Points)
        {
          AddPointToGraph(point, plotter);
        }
      }
    }

    private void AddPointToGraph(ISelectablePoint point, Plotter2D plotter)
    {
      // The brush is built from the point's Color once, so later changes to Color do not recolor
      // this marker.
      var uiPoint = new AdjustableVerticalPoint { DataContext = point, Fill = new SolidColorBrush(point.Color), MinimumValue = MinimumValue, MaximumValue = MaximumValue };
      var binding = new Binding();
      binding.Path = new PropertyPath("Level");
      binding.Source = point;
      binding.Mode = BindingMode.TwoWay;
      uiPoint.SetBinding(AdjustableVerticalPoint.LevelProperty, binding);
      // A ZIndex of 1 draws the marker above plotter children left at the default of 0.
      uiPoint.SetValue(Panel.ZIndexProperty, 1);

      // The map entry is added before the marker joins the plotter, so a duplicate point throws
      // before a second marker appears.
      uiPointsByDataPoints.Add(point, uiPoint);

      plotter.Children.Add(uiPoint);
    }

    private static void OnMinimumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      // The cast guards against the callback being raised for some other DependencyObject.
      var behavior = d as VerticalPointSelectionBehaviour;
      behavior?.RefreshMinimumValue();
    }

    private static void OnMaximumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var behavior = d as VerticalPointSelectionBehaviour;
      behavior?.RefreshMaximumValue();
    }

    private void RefreshMinimumValue()
    {
      var plotter = AssociatedObject;
      if (plotter == null)
      {
        return;
      }

      // Targets all AdjustableVerticalPoint children, including ones this behaviour did not
      // create. The list is a snapshot taken before the loop.
      var rangeControls = plotter.Children.OfType<AdjustableVerticalPoint>().ToList();
      foreach (var rangeControl in rangeControls)
      {
        rangeControl.MinimumValue = MinimumValue;
      }
    }

    private void RefreshMaximumValue()
    {
      var plotter = AssociatedObject;
      if (plotter == null)
      {
        return;
      }

      var rangeControls = plotter.Children.OfType<AdjustableVerticalPoint>().ToList();
      foreach (var rangeControl in rangeControls)
      {
        rangeControl.MaximumValue = MaximumValue;
      }
    }
  }
}
