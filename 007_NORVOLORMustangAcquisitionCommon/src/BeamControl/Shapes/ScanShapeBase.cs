/*
 * Defines the shared base of scan shapes: an offset inside the unit square, overscan counts, and a
 * list of lines that each subclass builds. Subclasses supply CreateLines, TotalPoints and
 * PositionAt. Lines calls CreateLines once and caches the result, and Points walks those cached
 * lines step by step. Equality and the operators compare offset, overscan and point count, and the
 * hash uses only the offset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
	[DebuggerDisplay("\\{ Offset: {Offset}, Points: {Points} \\}")]
	[DataContract(Name = "ScanShapeBase", Namespace = "http://norvolor.dorlezo.instruments.com/beamcontrol/scanshapes")]
	[KnownType(typeof(PointScanShape))]
	[KnownType(typeof(RectangleScanShape))]
	[KnownType(typeof(LineScanShape))]
	[KnownType(typeof(LineScanShapeList))]
	[KnownType(typeof(System.Collections.ObjectModel.ReadOnlyCollection<ILineScanShape>))]
	public abstract class ScanShapeBase : IScanShapeBase, IEquatable<IScanShapeBase>, ICloneable
	{

		#region ValidPositionArea

		/// <summary>
		/// Rect.Contains includes the edges, so 0.0 and 1.0 are both accepted on each axis.
		/// </summary>
		public static readonly Rect ValidPositionArea =
			new Rect(0, 0, 1, 1);

		#endregion
		#region Points

		public abstract int TotalPoints { get; }

		public abstract Point PositionAt(int idx);

		#endregion
		#region Lines
		protected abstract IEnumerable<ILineScanShape> CreateLines();
		private System.Collections.ObjectModel.ReadOnlyCollection<ILineScanShape> lines;
		#endregion

		public abstract object Clone();

		protected ScanShapeBase()
		{ }

		/// <summary>
		/// The offset is assigned before the check, but an out-of-range value throws
		/// ArgumentOutOfRangeException, so no instance is created.
		/// </summary>
		protected ScanShapeBase(Point offset)
		{
			this.Offset = offset;
			if (!ValidPositionArea.Contains(this.Offset))
				throw new ArgumentOutOfRangeException("offset", "x and y needs to be in the range 0.0 .. 1.0");
		}
		/// <summary>
		/// Checks first, then assigns; out-of-range values throw ArgumentException instead.
		/// </summary>
		protected ScanShapeBase(double x, double y)
		{
			var newOffset = new Point(x, y);
			if (!ValidPositionArea.Contains(newOffset))
				throw new ArgumentException("x and y needs to be in the range 0.0 .. 1.0");
			Offset = newOffset;
		}

		[DataMember]
		public Point Offset { get; protected set; }
		[DataMember]
		public virtual int OverScanStart { get; set; }
		[DataMember]
		public virtual int OverScanEnd { get; set; }

		protected void PerformnShallowCopy(IScanShapeBase baseObject)
		{
			this.Offset = baseObject.Offset;
			this.OverScanEnd = baseObject.OverScanEnd;
			this.OverScanStart = baseObject.OverScanStart;
		}

		/// <summary>
		/// Yields LineSteps positions per line, in line order. A shape with three lines of 10 steps
		/// gives 30 points.
		/// </summary>
		public IEnumerable<Point> Points
		{
			get
			{
				foreach (var line in this.Lines)
				{
					for (int i = 0; i < line.LineSteps; i++)
					{
						yield return line.PositionAt(i);
					}
				}
			}
		}

		public IReadOnlyCollection<ILineScanShape> Lines
		{
			get
			{
				// The private cache is never reset here, so lines built on first access stay in
				// use even if overscan changes later.
				if (this.lines == null)
					this.lines = new System.Collections.ObjectModel.ReadOnlyCollection<ILineScanShape>(this.CreateLines().ToList());
				return this.lines;
			}
		}

		public string ToExcelString()
		{
			// Invariant culture keeps '.' as the decimal separator: (0.5, 0.25) becomes "0.5
			// 0.25".
			var points = this.Points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.X, p.Y));
			// Points are joined by CRLF with no trailing newline; a shape with no points gives an
			// empty string.
			return string.Join(string.Empty + "\r\n", points);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IScanShapeBase))
				return false;
			return this.Equals((IScanShapeBase)obj);
		}

		public override int GetHashCode()
		{
			int hash = unchecked((int)2166136261);
			unchecked
			{
				// Only Offset is hashed, which agrees with Equals because equal shapes always have
				// equal offsets.
				hash = hash * 16777619 ^ this.Offset.GetHashCode();
			}
			return hash;
		}

		public virtual bool Equals(IScanShapeBase other)
		{
			// A null argument casts to null and returns false; an IScanShapeBase that is not a
			// ScanShapeBase throws InvalidCastException.
			var s = (ScanShapeBase)other;
			if (s == null)
				return false;
			return
				s.Offset == this.Offset &&
				s.OverScanEnd == this.OverScanEnd &&
				s.OverScanStart == this.OverScanStart &&
				s.TotalPoints == this.TotalPoints;
		}

		public static bool operator ==(ScanShapeBase state1, ScanShapeBase state2)
		{
			// The reference check makes two nulls equal before the null checks run.
			if (object.ReferenceEquals(state1, state2))
				return true;
			if (((object)state1 == null) || ((object)state2 == null))
				return false;
			return state1.Equals((IScanShapeBase)state2);
		}


		public static bool operator !=(ScanShapeBase state1, ScanShapeBase state2)
		{
			return !(state1 == state2);
		}

		public static bool operator ==(ScanShapeBase state1, IScanShapeBase state2)
		{
			if (object.ReferenceEquals(state1, state2))
				return true;
			if (((object)state1 == null) || ((object)state2 == null))
				return false;
			return state1.Equals(state2);
		}
		public static bool operator !=(ScanShapeBase state1, IScanShapeBase state2)
		{
			return !(state1 == state2);
		}
	}
}
