/*
 * Grows a reference rectangle by sizeBoost on every side: half sizes grow by the boost and full
 * sizes by twice it. For example, a 10×6 rect with boost 2 gives halves of 7 and 5 and a 14×10
 * marker.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
	internal struct SizeBoostedGeometryParams
	{
		public SizeBoostedGeometryParams( Rect referenceRect, double sizeBoost ) : this()
		{
			var halfWidth = referenceRect.Width * 0.5;
			var halfHeight = referenceRect.Height * 0.5;

			NewHalfWidth = halfWidth + sizeBoost;
			NewHalfHeight = halfHeight + sizeBoost;

			NewMarkerWidth = referenceRect.Width + 2 * sizeBoost;
			NewMarkerHeight = referenceRect.Height + 2 * sizeBoost;

			return;
		}

		public double NewHalfWidth { get; private set; }

		public double NewHalfHeight { get; private set; }

		public double NewMarkerWidth { get; private set; }

		public double NewMarkerHeight { get; private set; }
	}
}
