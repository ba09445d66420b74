/*
 * Draws a straight line annotation between the Start and End points. Both points pass through the
 * inherited Transform before drawing, and the base renderer then draws its own part. A change to
 * either point calls OnDrawingPropertyChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers;

public class LineRenderer: MicroscopeAnnotationRenderer
{
    public static readonly DependencyProperty StartProperty =DependencyProperty.Register(nameof(Start), typeof(Point),
            typeof(LineRenderer), new UIPropertyMetadata(new Point(0, 0),
                OnDrawingPropertyChanged));

    /// <summary>
    /// With the defaults, an unset line runs diagonally from (0,0) to (100,100) before
    /// transformation.
    /// </summary>
    public static readonly DependencyProperty EndProperty = DependencyProperty.Register(nameof(End), typeof(Point),
        typeof(LineRenderer), new UIPropertyMetadata(new Point(100, 100),
        OnDrawingPropertyChanged));

    public Point Start
    {
        get => (Point)GetValue(StartProperty);
        set => SetValue(StartProperty, value);
    }

    public Point End
    {
        get => (Point)GetValue(EndProperty);
        set => SetValue(EndProperty, value);
    }

    public override void Draw(DrawingContext drawingContext)
    {
        if (drawingContext == null)
        {
            throw new ArgumentNullException(nameof(drawingContext));
        }

        var startPoint = Transform.Transform(Start);
        var endPoint = Transform.Transform(End);
        // A new frozen brush and pen are built on every draw, so changes to ObjectColor or
        // LineWidth take effect on the next call.
        var brush = new SolidColorBrush(ObjectColor);
        brush.Freeze();
        var pen = new Pen((Brush)brush, LineWidth);
        pen.Freeze();
        drawingContext.DrawLine(pen, startPoint, endPoint);

        // The base drawing comes after the line, so anything it draws lies on top of it.
        base.Draw(drawingContext);
    }
}
