using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A region of an image selected for acquisition or analysis, in image units.
    /// </summary>
    public abstract class RegionBase
    {
        /// <summary>The smallest rectangle that holds the region.</summary>
        public abstract Rect BoundingBox { get; }
    }
}
