using System;
using System.ComponentModel;
using System.Windows;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.AcquisitionCoordination.Calculators
{
    /// <summary>
    /// The parameter of a map area that the calculator keeps fixed while the user edits it.
    /// </summary>
    public enum LockedParameterType
    {
        None,

        /// <summary>The area overlaps a region and may only be moved as a whole.</summary>
        RegionOverlap,
    }

    /// <summary>
    /// A region that follows a map area's chord region.
    /// </summary>
    public class StepRectangleRegion : RectangleRegion
    {
        public StepRectangleRegion(MapArea mapArea) : base(mapArea.ChordRegion.Rectangle.TopLeft, mapArea.ChordRegion.Rectangle.Size)
        {
        }
    }

    /// <summary>
    /// Moves and resizes a map area on whole map pixels, keeping it inside the image.
    /// </summary>
    public class MapAreaCalculator : INotifyPropertyChanged
    {
        private MapArea actualMapArea;

        public event PropertyChangedEventHandler PropertyChanged;

        public MapArea ActualMapArea
        {
            get { return actualMapArea; }
            set
            {
                actualMapArea = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActualMapArea)));
            }
        }

        /// <summary>The image's extent in image units; the area stays inside it.</summary>
        public Rect ImageBoundingExtent { get; set; } = Rect.Empty;

        public LockedParameterType LockedParameter { get; set; }

        private Rect Area => ActualMapArea.ChordRegion.Rectangle;

        /// <summary>The length rounded to whole map pixels.</summary>
        public double SnapToPixelSize(double length)
        {
            double pixelSize = ActualMapArea?.PixelSize ?? 0;
            return pixelSize > 0 ? Math.Round(length / pixelSize) * pixelSize : length;
        }

        /// <summary>
        /// Whether the area may move to the top-left point; with <paramref name="clamp"/> the point
        /// is first moved so the whole area stays inside the image.
        /// </summary>
        public bool CanMove(ref Point topLeft, bool clamp)
        {
            if (ImageBoundingExtent.IsEmpty)
            {
                return true;
            }

            var extent = ImageBoundingExtent;
            if (clamp)
            {
                topLeft.X = Math.Max(extent.Left, Math.Min(topLeft.X, extent.Right - Area.Width));
                topLeft.Y = Math.Max(extent.Top, Math.Min(topLeft.Y, extent.Bottom - Area.Height));
            }

            return extent.Contains(new Rect(topLeft, Area.Size));
        }

        public void MoveArea(Point topLeft)
        {
            MoveArea(topLeft.X, topLeft.Y);
        }

        public void MoveArea(double left, double top)
        {
            ActualMapArea.ChordRegion = new RectangleRegion(new Point(left, top), Area.Size);
        }

        /// <summary>
        /// Whether the area may take the rectangle; the rectangle is first cut to the image.
        /// </summary>
        public bool CanResize(ref Rect area)
        {
            if (!ImageBoundingExtent.IsEmpty)
            {
                area.Intersect(ImageBoundingExtent);
            }

            return !area.IsEmpty && area.Width > 0 && area.Height > 0;
        }

        /// <summary>Gives the area the rectangle, on whole pixels.</summary>
        public void Resize(ref Rect area)
        {
            area.Width = SnapToPixelSize(area.Width);
            area.Height = SnapToPixelSize(area.Height);
            ActualMapArea.ChordRegion = new RectangleRegion(area.TopLeft, area.Size);
        }

        /// <summary>Takes the rectangle's width; with the aspect ratio locked the height follows it.</summary>
        public void ResizeWidth(ref Rect area)
        {
            if (ActualMapArea.LockAspectRatio)
            {
                area.Height = area.Width / ActualMapArea.AspectRatio;
            }

            Resize(ref area);
        }

        /// <summary>Takes the rectangle's height; with the aspect ratio locked the width follows it.</summary>
        public void ResizeHeight(ref Rect area)
        {
            if (ActualMapArea.LockAspectRatio)
            {
                area.Width = area.Height * ActualMapArea.AspectRatio;
            }

            Resize(ref area);
        }
    }
}
