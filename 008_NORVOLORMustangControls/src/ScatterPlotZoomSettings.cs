/*
 * Holds a zoom rectangle that starts as the unit square at the origin. It also holds an
 * Initialized flag that turns true the first time a different rectangle is set and is never reset.
 */
using System.Windows;

using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls
{
	public class ScatterPlotZoomSettings : NotificationBase
	{
		private Rect zoomRectangle;

		private bool initialized;

		public ScatterPlotZoomSettings()
		{
			initialized = false;
			zoomRectangle = new Rect(0.0, 0.0, 1.0, 1.0);
		}

		public Rect ZoomRectangle
		{
			get
			{
				return zoomRectangle;
			}
			set
			{
				if (value != zoomRectangle)
				{
					zoomRectangle = value;
					// Set before the ZoomRectangle notification, so handlers of that change
					// already see Initialized as true.
					Initialized = true;
					RaisePropertyChanged("ZoomRectangle");
				}
			}
		}

		public bool Initialized
		{
			get
			{
				return initialized;
			}
			private set
			{
				if (value != initialized)
				{
					initialized = value;
					RaisePropertyChanged("Initialized");
				}
			}
		}
	}
}
