/*
 * Base for one scatter-plot layer: a brush, a marker geometry and an observable collection of
 * points, with the layer Guid supplied by subclasses. Setters raise PropertyChanged only on
 * change, and the brush and geometry are compared by reference.
 */
using System.Windows.Media;

using System;
using System.Collections.ObjectModel;

using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls
{
	public abstract class ScatterPlotDataLayer : NotificationBase
	{
		private ObservableCollection<ScatterPlotAxesValue> plotValues;

		private Brush plotColour;

		private Geometry geometry;

		public abstract Guid Id { get; }

		protected ScatterPlotDataLayer()
		{
			// Starts with an empty collection so PlotValues is non-null unless a caller sets null;
			// replacing the collection raises PlotValues, while adding to it raises only the
			// collection's own events.
			plotValues = new ObservableCollection<ScatterPlotAxesValue>();
		}

		public Brush PlotColour
		{
			get
			{
				return plotColour;
			}
			set
			{
				if (value != plotColour)
				{
					plotColour = value;
					RaisePropertyChanged("PlotColour");
				}
			}
		}

		public Geometry Geometry
		{
			get
			{
				return geometry;
			}
			set
			{
				if (value != geometry)
				{
					geometry = value;
					RaisePropertyChanged("Geometry");
				}
			}
		}

		public ObservableCollection<ScatterPlotAxesValue> PlotValues
		{
			get
			{
				return plotValues;
			}
			set
			{
				if (plotValues != value)
				{
					plotValues = value;
					RaisePropertyChanged("PlotValues");
				}
			}
		}
	}
}
