/*
 * Bundles a geometry group with the solid brush that fills it into one immutable value, so the
 * pair can be compared, or used as a key, as a single unit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using NORVOLOR.Common.Extensions;
using NORVOLOR.FeatureReporting;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Controls
{
    internal struct GeometryWithFill : IEquatable<GeometryWithFill>
    {
        public GeometryWithFill(GeometryGroup group, SolidColorBrush fill)
        {
            GeometryGroup = group;
            Fill = fill;
        }

        public GeometryGroup GeometryGroup { get; }
        public SolidColorBrush Fill { get; }

        public static bool operator ==(GeometryWithFill a, GeometryWithFill b)
            => a.Equals(b);

        public static bool operator !=(GeometryWithFill a, GeometryWithFill b)
            => !(a == b);

        public bool Equals(GeometryWithFill other)
            => GeometryGroup == other.GeometryGroup && Fill == other.Fill;

        public override bool Equals(object obj)
            => obj is GeometryWithFill && Equals((GeometryWithFill)obj);

        public override int GetHashCode()
            => GeometryGroup.GetHashCode() ^ Fill.GetHashCode(); //Depends on specifics of implementation of "GeometryGroup" and "SolidColorBrush"
    }
}
