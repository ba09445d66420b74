using System;
using System.Collections.Generic;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// A Kikuchi band of an EBSD pattern, as detected in (or drawn onto) its Hough transform: the
    /// band's centre line is the set of pattern points p with (p - c) · (cos θ, sin θ) = ρ, c the
    /// pattern's centre; ρ and the band's width are fractions of the pattern's width.
    /// </summary>
    public class EbsdBand
    {
        /// <summary>Initializes the band.</summary>
        public EbsdBand(double thetaRad, double rho, double width, Point houghCoordinate, bool userDefined)
        {
            ThetaRad = thetaRad;
            Rho = rho;
            Width = width;
            HoughCoordinate = houghCoordinate;
            UserDefined = userDefined;
        }

        /// <summary>Gets the angle of the band's normal, in radians.</summary>
        public double ThetaRad { get; }

        /// <summary>Gets the distance of the centre line from the pattern's centre, a fraction of the pattern's width.</summary>
        public double Rho { get; }

        /// <summary>Gets the band's width, a fraction of the pattern's width.</summary>
        public double Width { get; }

        /// <summary>Gets the band's peak in the Hough image, in its pixels.</summary>
        public Point HoughCoordinate { get; }

        /// <summary>Gets whether the user placed the band rather than the detection.</summary>
        public bool UserDefined { get; }

        /// <summary>Gets or sets whether the band is shown by its two edges and shading rather than its centre line.</summary>
        public bool Edges { get; set; }

        /// <summary>The two ends of the centre line across a pattern shown at the given size (none if it misses it).</summary>
        public Point[] GetDisplayLines(Size displaySize)
        {
            return GetDisplayLines(displaySize, new Rect(displaySize));
        }

        /// <summary>The two ends of the centre line across the given rectangle, the pattern being shown there.</summary>
        public Point[] GetDisplayLines(Size displaySize, Rect bounds)
        {
            return ClipLine(displaySize, bounds, Rho);
        }

        /// <summary>The four corners of the area between the band's edges across a pattern shown at the given size (null if it misses it).</summary>
        public Point[] GetDisplayShadingArea(Size displaySize)
        {
            return GetDisplayShadingArea(displaySize, new Rect(displaySize));
        }

        /// <summary>The four corners of the area between the band's edges across the given rectangle.</summary>
        public Point[] GetDisplayShadingArea(Size displaySize, Rect bounds)
        {
            var lower = ClipLine(displaySize, bounds, Rho - Width / 2);
            var upper = ClipLine(displaySize, bounds, Rho + Width / 2);
            if (lower.Length < 2 || upper.Length < 2)
            {
                return null;
            }
            return new[] { lower[0], lower[1], upper[1], upper[0] };
        }

        /// <summary>The line at distance rho (a fraction of the width) from the centre of the pattern shown in bounds, clipped to bounds.</summary>
        private Point[] ClipLine(Size displaySize, Rect bounds, double rho)
        {
            var normal = new Vector(Math.Cos(ThetaRad), Math.Sin(ThetaRad));
            var direction = new Vector(-normal.Y, normal.X);
            var centre = new Point(bounds.Left + displaySize.Width / 2, bounds.Top + displaySize.Height / 2);
            var origin = centre + normal * (rho * displaySize.Width);

            // The part of origin + t * direction inside bounds, slab by slab.
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            if (!Slab(origin.X, direction.X, bounds.Left, bounds.Right, ref tMin, ref tMax) ||
                !Slab(origin.Y, direction.Y, bounds.Top, bounds.Bottom, ref tMin, ref tMax) ||
                tMin > tMax)
            {
                return new Point[0];
            }
            return new[] { origin + direction * tMin, origin + direction * tMax };
        }

        private static bool Slab(double start, double step, double low, double high, ref double tMin, ref double tMax)
        {
            if (Math.Abs(step) < 1e-12)
            {
                return start >= low && start <= high;
            }
            double t1 = (low - start) / step, t2 = (high - start) / step;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return true;
        }
    }
}
