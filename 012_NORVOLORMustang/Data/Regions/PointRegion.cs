using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A single point, where the beam is placed.
    /// </summary>
    public class PointRegion : RegionBase
    {
        public PointRegion(Point? beamPosition)
        {
            BeamPosition = beamPosition;
        }

        public Point? BeamPosition { get; set; }

        public override Rect BoundingBox => BeamPosition.HasValue ? new Rect(BeamPosition.Value, new Size()) : Rect.Empty;
    }
}
