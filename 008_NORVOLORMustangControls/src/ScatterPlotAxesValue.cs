/*
 * Holds one scatter-plot point: its X and Y axis values, the Guid of the data point it stands for,
 * the Guid of its layer and a selected flag. Each settable property raises PropertyChanged through
 * NotificationBase only when the new value differs, so setting the same value twice notifies once.
 * ToPoint packs the two axis values into a WPF Point.
 */
using System.Windows;

using System;

using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls
{
	public class ScatterPlotAxesValue : NotificationBase, IAssociateDataPointWithId
	{
		private double axisValueX;

		private double axisValueY;

		private Guid dataLayerGuid;

		private Guid dataPointGuid;

		private bool isSelected;

		/// <summary>
		/// The data point Guid is set only here and has no setter, so a point keeps its identity
		/// while its values, layer and selection change.
		/// </summary>
		public ScatterPlotAxesValue(Guid dataPointGuid)
		{
			this.dataPointGuid = dataPointGuid;
		}

		public double AxisValueX
		{
			get
			{
				return axisValueX;
			}
			set
			{
				if (axisValueX != value)
				{
					axisValueX = value;
					RaisePropertyChanged("AxisValueX");
				}
			}
		}

		public double AxisValueY
		{
			get
			{
				return axisValueY;
			}
			set
			{
				if (axisValueY != value)
				{
					axisValueY = value;
					RaisePropertyChanged("AxisValueY");
				}
			}
		}

		public Guid DataPointGuid
		{
			get
			{
				return dataPointGuid;
			}
		}

		public Guid DataLayerGuid
		{
			get
			{
				return dataLayerGuid;
			}
			set
			{
				if (value != dataLayerGuid)
				{
					dataLayerGuid = value;
					RaisePropertyChanged("DataLayerGuid");
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				if (value != isSelected)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
				}
			}
		}

		public Point ToPoint()
		{
			return new Point(AxisValueX, AxisValueY);
		}
	}
}
