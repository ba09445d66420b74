/*
 * Common contract of the scan shapes: an offset, over-scan counts at start and end that callers
 * may set, a point count with indexed access, an enumeration of the points, the lines and a text
 * export. Shapes compare through IEquatable and copy through Clone.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System;
    using System.Windows;
    using System.Collections.Generic;

    public interface IScanShapeBase: IEquatable<IScanShapeBase>, ICloneable
    {
        #region properties
        Point Offset { get; }
        int OverScanStart { get; set; }
        int OverScanEnd { get; set; }
        int TotalPoints { get; }
        #endregion

        Point PositionAt(int idx);
        IEnumerable<Point> Points { get; }
        IReadOnlyCollection<ILineScanShape> Lines { get; }
        string ToExcelString();
    }
}
