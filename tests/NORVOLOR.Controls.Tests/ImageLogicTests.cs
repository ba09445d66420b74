using System;
using System.Windows;
using NORVOLOR.Mustang.AcquisitionCoordination.Calculators;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools;
using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Project.Core.Entity.Data.Image;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The logic under the image viewers and keys: the oblique line selection's hit tests and line
    /// edits, the map-area calculator the calculator selection tool moves and resizes its area
    /// with, and the key's text contrast.
    /// </summary>
    public class ImageLogicTests
    {
        [Fact]
        public void LineIsHitNearTheSegmentAndAtItsDragBoxes()
        {
            var line = new LineObliqueRectHelper(new Point(0.1, 0.1), new Point(0.5, 0.5));

            Assert.True(line.IsPointOnLine(new Point(0.3, 0.31), 0.02));
            Assert.False(line.IsPointOnLine(new Point(0.3, 0.35), 0.02));
            // On the infinite line, but past the end of the segment.
            Assert.False(line.IsPointOnLine(new Point(0.7, 0.7), 0.02));
            Assert.Equal(Math.Sqrt(0.5) * 0.2, line.DistanceFromTheLine(new Point(0.5, 0.3)), 9);

            Assert.True(line.IsPointAtStartOfLine(new Point(0.105, 0.095), 0.01));
            Assert.True(line.IsPointAtEndOfLine(new Point(0.5, 0.5), 0.01));
            Assert.True(line.IsPointOnCentreOfLine(new Point(0.3, 0.3), 0.01));
            Assert.False(line.IsPointAtStartOfLine(new Point(0.3, 0.3), 0.01));
        }

        [Fact]
        public void RotatedAndExtendedLinesKeepTheirCentre()
        {
            var line = new LineObliqueRectHelper(new Point(0.2, 0.5), new Point(0.6, 0.5));

            var rotated = line.GenerateRotatedLine(Math.PI / 2);
            Assert.Equal(Math.PI / 2, rotated.Angle_radians, 9);
            Assert.Equal(0.4, rotated.Vector.Length, 9);
            AssertPoint(new Point(0.4, 0.3), rotated.Start);
            AssertPoint(new Point(0.4, 0.7), rotated.End);

            var extended = line.GenerateExtendedLine(0.8);
            AssertPoint(new Point(0.0, 0.5), extended.Start);
            AssertPoint(new Point(0.8, 0.5), extended.End);

            var offset = line.GenerateOffsetLine(0.1);
            AssertPoint(new Point(0.2, 0.6), offset.Start);
        }

        [Fact]
        public void LineIsCroppedToTheImageWhereItLeavesIt()
        {
            var image = new Rect(0, 0, 1, 1);
            var line = new LineObliqueRectHelper(new Point(-0.5, 0.25), new Point(0.5, 0.75));

            var cropped = line.GenerateCroppedLine(image);

            AssertPoint(new Point(0, 0.5), cropped.Start);
            AssertPoint(new Point(0.5, 0.75), cropped.End);
            Assert.Equal(line.Angle_radians, cropped.Angle_radians, 9);
        }

        [Fact]
        public void MapAreaMovesAndResizesOnWholePixelsInsideTheImage()
        {
            var area = new MapArea { PixelSize = 0.01, FullScaleDeflectionmm = 2 };
            area.ChordRegion = new RectangleRegion(new Point(0.1, 0.1), new Size(0.2, 0.1));
            var calculator = new MapAreaCalculator { ActualMapArea = area, ImageBoundingExtent = new Rect(0, 0, 1, 0.75) };

            Assert.Equal(20, area.WidthPixels);
            Assert.Equal(400.0, area.WidthUM, 9);
            Assert.Equal(0.13, calculator.SnapToPixelSize(0.1312), 9);

            // A move past the image's corner is pulled back so the area stays inside.
            var topLeft = new Point(0.95, 0.7);
            Assert.True(calculator.CanMove(ref topLeft, true));
            AssertPoint(new Point(0.8, 0.65), topLeft);
            calculator.MoveArea(topLeft);
            Assert.Equal(new Rect(0.8, 0.65, 0.2, 0.1), area.ChordRegion.Rectangle);

            // A resize is cut to the image; a rectangle wholly outside it is refused.
            var grown = new Rect(0.5, 0.5, 0.8, 0.5);
            Assert.True(calculator.CanResize(ref grown));
            Assert.Equal(new Rect(0.5, 0.5, 0.5, 0.25), grown);
            var outside = new Rect(2, 2, 0.1, 0.1);
            Assert.False(calculator.CanResize(ref outside));

            // With the aspect ratio locked, a new width brings its height.
            area.LockAspectRatio = true;
            var wider = new Rect(0.1, 0.1, 0.4, 0.05);
            calculator.ResizeWidth(ref wider);
            Assert.Equal(0.4, area.ChordRegion.Rectangle.Width, 9);
            Assert.Equal(0.2, area.ChordRegion.Rectangle.Height, 9);
        }

        [Fact]
        public void KeyTextContrastIsMeasuredAgainstWhiteAndBlack()
        {
            // The customizable key writes white text on a colour whose contrast with white is the
            // larger: black on white is 21:1, and dark blue stands out more against white.
            Assert.Equal(21.0, ColorKeyItem.ContrastRatio(0, 0, 0, 255, 255, 255), 9);
            Assert.Equal(1.0, ColorKeyItem.ContrastRatio(10, 200, 30, 10, 200, 30), 9);
            Assert.True(ColorKeyItem.ContrastRatio(0, 0, 139, 255, 255, 255) > ColorKeyItem.ContrastRatio(0, 0, 139, 0, 0, 0));
            Assert.True(ColorKeyItem.ContrastRatio(255, 255, 0, 255, 255, 255) < ColorKeyItem.ContrastRatio(255, 255, 0, 0, 0, 0));
        }

        private static void AssertPoint(Point expected, Point actual)
        {
            Assert.Equal(expected.X, actual.X, 9);
            Assert.Equal(expected.Y, actual.Y, 9);
        }
    }
}
