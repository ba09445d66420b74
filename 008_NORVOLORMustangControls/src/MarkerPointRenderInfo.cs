/*
 * Holds one marker's screen position, selection flag, size and the number of source points merged
 * into it, and keeps a screen-space bounds rectangle centred on that position. The constructor and
 * the ScreenPoint setter both rebuild the rectangle, so BoundsRect always matches the current
 * position and size.
 */
namespace NORVOLOR.Mustang.Controls
{
    using System.Windows;
    using Microsoft.Research.DynamicDataDisplay;

    /// <summary>
    /// Contains a copy of all of the information necessary to correctly match a point to a 
    /// physical location.
    /// </summary>
    internal class MarkerPointRenderInfo
    {
        private Point screenPoint;

        public MarkerPointRenderInfo(Point screenPoint, bool isSelected, Size size)
        {
            this.IsSelected = isSelected;
            this.screenPoint = screenPoint;
            this.Size = size;
            this.SetBoundsRect();
            // Each marker starts as a single point; the renderer increments this when it merges
            // overlapping points into it.
            this.PointCount = 1;
        }

        public Point ScreenPoint
        {
            get
            {
                return this.screenPoint;
            }

            set
            {
                // Assigning an equal point skips the rectangle rebuild.
                if (value != this.screenPoint)
                {
                    this.screenPoint = value;
                    this.SetBoundsRect();
                }
            }
        }

        public Size Size { get; private set; }

        public bool IsSelected { get; set; }

        public DataRect BoundsRect { get; private set; }

        public int PointCount { get; set; }

        private void SetBoundsRect()
        {
            this.BoundsRect = GetScreenRectForMarker(this.ScreenPoint, this.Size);
        }

        private static DataRect GetScreenRectForMarker(Point screenPoint, Size size)
        {
            // Example: point (10, 20) with size 6 by 4 gives a rectangle at (7, 18), 6 wide and 4
            // high, centred on the point.
            return new DataRect(
                screenPoint.X - (size.Width * 0.5),
                screenPoint.Y - (size.Height * 0.5),
                size.Width,
                size.Height);
        }
    }
}
