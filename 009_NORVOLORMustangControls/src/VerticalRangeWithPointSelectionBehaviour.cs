/*
 * Adds a command that receives a data-space point whenever the base range-selection behaviour
 * takes its alternative mouse-up path. The pointer position is measured against the plotter's
 * central grid and then converted through the plotter's transform before the command runs.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;

namespace NORVOLOR.Mustang.Controls
{
  public sealed class VerticalRangeWithPointSelectionBehaviour : VerticalRangeSelectionBehaviour
  {
    public static readonly DependencyProperty PointSelectionCommandProperty =
      DependencyProperty.Register("PointSelectionCommand", typeof(ICommand), typeof(VerticalRangeWithPointSelectionBehaviour), new PropertyMetadata(null));

    public ICommand PointSelectionCommand
    {
      get => (ICommand)GetValue(PointSelectionCommandProperty);
      set => SetValue(PointSelectionCommandProperty, value);
    }

    /// <summary>
    /// Does nothing when plotter is null or no command is set. CanExecute is not consulted before
    /// Execute is called.
    /// </summary>
    protected override void OnMouseUpAlternativeAction(Plotter2D plotter, MouseEventArgs e)
    {
      if (plotter != null)
      {
        // Measuring against CentralGrid, the plotting area, makes ScreenToData convert using the
        // same origin as the plot transform.
        var position = e.GetPosition(plotter.CentralGrid).ScreenToData(plotter.Transform);
        PointSelectionCommand?.Execute(position);
      }
    }
  }
}
