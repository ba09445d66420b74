/*
 * Describes a rectangular scan by a step along each line, a step to the next line, line and step
 * counts, a polygon type and a scan direction.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    public interface IRectangleScanShape: IScanShapeBase
    {
        #region properties
        Vector LineStep { get; }
        Vector StepNextLine { get; }
        int LineCount { get; }
        int LineSteps { get; }
        PolygonType PolygonType { get; }
        Direction ScanDirection { get; }

        #endregion
    }
}
