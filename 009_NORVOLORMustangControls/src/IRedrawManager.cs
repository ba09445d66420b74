/*
 * Declares a source of redraw requests plus the conversion that maps three-dimensional stage
 * positions to screen points.
 */
using System;
using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    public interface IRedrawManagerStageToScreen
    {
        Point ConvertStageToScreen(System.Windows.Media.Media3D.Point3D stagePosition);
    }

    public interface IRedrawManager
    {
        IRedrawManagerStageToScreen StageToScreenConversion { get; }
        event EventHandler RedrawRequired;
    }
}
