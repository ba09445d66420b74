/*
 * Describes a scan line by its step vector, step count, length and end point, on top of the common
 * scan-shape members.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System.Windows;

    public interface ILineScanShape: IScanShapeBase
    {
        #region properties

        Vector Step { get; }
        int LineSteps { get; }
        double Length { get; }
        Point EndPoint { get; }
        #endregion
        /// <summary>
        /// Returns the concrete LineScanShape, not this interface.
        /// </summary>
        LineScanShape Translate(Vector translation);
    }
}
