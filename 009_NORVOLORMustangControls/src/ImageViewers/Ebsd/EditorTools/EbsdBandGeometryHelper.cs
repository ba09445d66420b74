/*
 * Turns an EBSD band and arrays of band points into WPF geometries for drawing and editing. The
 * band itself becomes a single line or a filled shading polygon. The point arrays become two
 * control lines, a circular rotation handle offset sideways from their centroid, and four small
 * triangles near the ends of the first line. For the band, extendBands decides whether the
 * overload taking the full image rectangle or only its size is called. Handle offsets are fixed in
 * the coordinate units of the points and are not scaled. Indexes 0 to 3 are read directly, so
 * callers must supply enough points.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
  using NORVOLOR.Mustang.Data.Ebsd;

  internal class EbsdBandGeometryHelper
  {
    #region Public Methods
    /// <summary>
    /// Only the GetDisplayLines overload differs: with extendBands the image rectangle is passed
    /// along with its size.
    /// </summary>
    public static Point[] GetBandDisplayLinePoints(EbsdBand band, bool extendBands, Rect imageRect)
    {
      if (extendBands)
      {
        return band.GetDisplayLines(new Size(imageRect.Width, imageRect.Height), imageRect);
      }
      else
      {
        return band.GetDisplayLines(new Size(imageRect.Width, imageRect.Height));
      }
    }

    /// <summary>
    /// Returns null for a null band, for a line with fewer than two points or for a missing shading
    /// area.
    /// </summary>
    public static Geometry GetBandGeometry(EbsdBand band, bool extendBands, Rect imageRect)
    {
      Geometry lineGeometry = null;

      if (band == null)
      {
        return null;
      }

      // create geometry for band border, without shading
      if (band.Edges == false)
      {
        Point[] linePoints;

        if (extendBands)
        {
          linePoints = band.GetDisplayLines(new Size(imageRect.Width, imageRect.Height), imageRect);
        }
        else
        {
          linePoints = band.GetDisplayLines(new Size(imageRect.Width, imageRect.Height));
        }
        
        if (linePoints.Length >= 2)
        {
          // Only the first two display points are used, even if more are returned.
          lineGeometry = new LineGeometry(linePoints[0], linePoints[1]);
        }
      }
      // create geometry for edges mode, with shading
      else
      {
        Point[] shadeAreaPoints;

        if (extendBands)
        {
          shadeAreaPoints = band.GetDisplayShadingArea(new Size(imageRect.Width, imageRect.Height), imageRect);
        }
        else
        {
          shadeAreaPoints = band.GetDisplayShadingArea(new Size(imageRect.Width, imageRect.Height));
        }
        
        if (shadeAreaPoints != null)
        {
          // The figure is open and its segments unstroked, so a pen draws no outline, but WPF
          // still fills an open figure as if it were closed.
          lineGeometry = GetPathGeometryFromPoints(shadeAreaPoints, false, false);
        }
      }

      // return geometry
      return lineGeometry;
    }

    /// <summary>
    /// The first control line joins points 0 and 1, and needs at least two points.
    /// </summary>
    public static Geometry GetBandControlLine1Geometry(Point[] points)
    {
      if (points.Length < 2)
      {
        return null;
      }

      return new LineGeometry(points[0], points[1]);
    }

    /// <summary>
    /// The second control line joins points 2 and 3, and needs at least four points.
    /// </summary>
    public static Geometry GetBandControlLine2Geometry(Point[] points)
    {
      if (points.Length < 4)
      {
        return null;
      }

      return new LineGeometry(points[2], points[3]);
    }
        
    public static Geometry GetBandRotationHandleLineGeometry(Point rotationPoint, Point[] points, Point mousePosition)
    {
      Point rotationHandlePosition = GetBandRotationHandlePosition(rotationPoint, points, mousePosition);
      return new LineGeometry(rotationPoint, rotationHandlePosition);
    }

    /// <summary>
    /// Uses the centroid as the pivot and the origin (0,0) as the mouse position, so the handle's
    /// side depends on where the origin lies relative to the line.
    /// </summary>
    public static Geometry GetBandRotationHandleLineGeometry(Point[] points)
    {
      Point controlPoint = GetCentroidPoint(points);
      Point mousePosition = new Point(0.0, 0.0);
      return GetBandRotationHandleLineGeometry(controlPoint, points, mousePosition);
    }

    /// <summary>
    /// Arithmetic mean of all points, for example (0,0),(2,0),(2,2),(0,2) gives (1,1); LINQ Average
    /// throws on an empty array.
    /// </summary>
    public static Point GetCentroidPoint(Point[] points)
    {
      double averageX = points.Average(p => p.X);
      double averageY = points.Average(p => p.Y);

      return new Point(averageX, averageY);
    }

    public static Geometry GetBandRotationHandleGeometry(Point[] points, double handleSize)
    {
      Point controlPoint = GetCentroidPoint(points);
      Point mousePosition = new Point(0.0, 0.0);
      return GetBandRotationHandleGeometry(controlPoint, points, mousePosition, handleSize);
    }

    /// <summary>
    /// handleSize is used for both radii, giving a circle centred on the handle position.
    /// </summary>
    public static Geometry GetBandRotationHandleGeometry(Point rotationPoint, Point[] points, Point mousePosition, double handleSize)
    {
      return new EllipseGeometry(GetBandRotationHandlePosition(rotationPoint, points, mousePosition), handleSize, handleSize);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Places the handle 0.05 units from rotationPoint, perpendicular to points[0]→points[1]. For
    /// points (0,0)→(1,0) the angle is 0. The result is then (rx, ry−0.05) unless the mouse is on
    /// side 1, in which case it is (rx, ry+0.05).
    /// </summary>
    private static Point GetBandRotationHandlePosition(Point rotationPoint, Point[] points, Point mousePosition)
    {
      Vector v = points[1] - points[0];
      // Y is negated so the angle is measured with Y pointing up, although screen Y grows
      // downward.
      double angle = System.Math.Atan2(-v.Y, v.X);

      bool isLeft = GetSideOfLine(points, mousePosition) == 1;

      double distanceFromCenter = 0.05;

      double x = 0.0;
      double y = 0.0;

      if (isLeft == false)
      {
        x = rotationPoint.X - (distanceFromCenter * System.Math.Sin(angle));
        y = rotationPoint.Y - (distanceFromCenter * System.Math.Cos(angle));
      }
      else
      {
        x = rotationPoint.X + (distanceFromCenter * System.Math.Sin(angle));
        y = rotationPoint.Y + (distanceFromCenter * System.Math.Cos(angle));
      }

      return new Point(x, y);
    }

    /// <summary>
    /// Returns the sign of the cross product of (p2−p1) and (point−p1). For p1=(0,0), p2=(1,0) and
    /// point=(0,1) this gives d=1, which returns 1. The comparison with double.Epsilon returns 0
    /// only for an exact zero.
    /// </summary>
    private static int GetSideOfLine(Point[] points, Point point)
    {
      Point p1, p2;

      if (points.Length > 2)
      {
        // With more than two points, the reference line runs through the midpoints of points 0/2
        // and 1/3, which is the centre line between the two edges.
        p1 = new Point { X = (points[0].X + points[2].X) / 2.0, Y = (points[0].Y + points[2].Y) / 2.0 };
        p2 = new Point { X = (points[1].X + points[3].X) / 2.0, Y = (points[1].Y + points[3].Y) / 2.0 };
      }
      else
      {
        p1 = points[0];
        p2 = points[1];
      }

      var d = (p2.X - p1.X) * (point.Y - p1.Y) - (p2.Y - p1.Y) * (point.X - p1.X);

      if (System.Math.Abs(d) < double.Epsilon)
      {
        return 0;
      }

      return d < 0 ? -1 : 1;
    }

    /// <summary>
    /// Builds two triangles 0.1 units in from each end of the line. In each pair the triangles
    /// share a base 0.03 long along the line, with apexes 0.03 to either side. For (0,0)→(1,0) the
    /// first pair has base (0.115,0)–(0.085,0) and apexes (0.1,±0.03).
    /// </summary>
    public static Geometry[] GetBandSplitHandleGeometry(Point[] points)
    {
      if (points.Length < 2)
      {
        return null;
      }

      Geometry[] geometries = new Geometry[4];

      double handleWidth = 0.015;
      double handleHeight = 0.03;
      double handleDistanceFromPoint = 0.1;

      Vector v = points[1] - points[0];
      double angle = System.Math.Atan2(-v.Y, v.X);

      // Y is subtracted because the angle came from −v.Y, so this still moves toward points[1].
      Point p1 = new Point(points[0].X + (handleDistanceFromPoint * System.Math.Cos(angle)), points[0].Y - (handleDistanceFromPoint * System.Math.Sin(angle)));

      Point p2a = new Point(points[0].X + ((handleDistanceFromPoint + handleWidth) * System.Math.Cos(angle)), points[0].Y - ((handleDistanceFromPoint + handleWidth) * System.Math.Sin(angle)));
      Point p2b = new Point(points[0].X + ((handleDistanceFromPoint - handleWidth) * System.Math.Cos(angle)), points[0].Y - ((handleDistanceFromPoint - handleWidth) * System.Math.Sin(angle)));

      Point p3a = new Point(p1.X + (handleHeight * System.Math.Sin(angle)), p1.Y + (handleHeight * System.Math.Cos(angle)));
      Point p3b = new Point(p1.X - (handleHeight * System.Math.Sin(angle)), p1.Y - (handleHeight * System.Math.Cos(angle)));

      geometries[0] = GetPathGeometryFromPoints(new Point[] { p2a, p2b, p3a }, true, true);
      geometries[1] = GetPathGeometryFromPoints(new Point[] { p2a, p2b, p3b }, true, true);

      // Mirrors the first pair at points[1], stepping back toward points[0].
      Point p4 = new Point(points[1].X - (handleDistanceFromPoint * System.Math.Cos(angle)), points[1].Y + (handleDistanceFromPoint * System.Math.Sin(angle)));

      Point p5a = new Point(points[1].X - ((handleDistanceFromPoint + handleWidth) * System.Math.Cos(angle)), points[1].Y + ((handleDistanceFromPoint + handleWidth) * System.Math.Sin(angle)));
      Point p5b = new Point(points[1].X - ((handleDistanceFromPoint - handleWidth) * System.Math.Cos(angle)), points[1].Y + ((handleDistanceFromPoint - handleWidth) * System.Math.Sin(angle)));

      Point p6a = new Point(p4.X + (handleHeight * System.Math.Sin(angle)), p4.Y + (handleHeight * System.Math.Cos(angle)));
      Point p6b = new Point(p4.X - (handleHeight * System.Math.Sin(angle)), p4.Y - (handleHeight * System.Math.Cos(angle)));
      
      geometries[2] = GetPathGeometryFromPoints(new Point[] { p5a, p5b, p6a }, true, true);
      geometries[3] = GetPathGeometryFromPoints(new Point[] { p5a, p5b, p6b }, true, true);
      
      return geometries;
    }

    /// <summary>
    /// points[0] becomes the start point and each later point adds a line segment, so the array
    /// must not be empty.
    /// </summary>
    private static PathGeometry GetPathGeometryFromPoints(Point[] points, bool isClosed, bool isStroked)
    {
      PathFigure polygonFigure = new PathFigure();
      polygonFigure.StartPoint = points[0];

      polygonFigure.IsClosed = isClosed;

      foreach (Point point in points.Skip(1))
      {
        polygonFigure.Segments.Add(new LineSegment(point, isStroked));
      }

      PathGeometry geometry = new PathGeometry(new[] { polygonFigure });

      return geometry;
    }
    #endregion
  }
}
