using System;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// The distances the annotations' hit tests rest on.
    /// </summary>
    public static class AnnotationGeometry
    {
        /// <summary>The distance from a point to the segment from start to end.</summary>
        public static double DistanceToSegment(Point point, Point start, Point end)
        {
            Vector segment = end - start;
            double lengthSquared = segment.LengthSquared;
            if (lengthSquared == 0)
            {
                return (point - start).Length;
            }

            double t = Math.Max(0, Math.Min(1, Vector.Multiply(point - start, segment) / lengthSquared));
            return (point - (start + t * segment)).Length;
        }

        /// <summary>Whether the point lies in the rectangle grown by the tolerance on each side.</summary>
        public static bool InRectangle(Point point, double left, double top, double width, double height, double tolerance)
        {
            return point.X >= left - tolerance && point.X <= left + width + tolerance
                && point.Y >= top - tolerance && point.Y <= top + height + tolerance;
        }

        /// <summary>Whether the point lies in the ellipse inscribed in the rectangle, grown by the tolerance.</summary>
        public static bool InEllipse(Point point, double left, double top, double width, double height, double tolerance)
        {
            double rx = width / 2 + tolerance, ry = height / 2 + tolerance;
            if (rx <= 0 || ry <= 0)
            {
                return false;
            }

            double dx = (point.X - (left + width / 2)) / rx, dy = (point.Y - (top + height / 2)) / ry;
            return dx * dx + dy * dy <= 1;
        }
    }
}
