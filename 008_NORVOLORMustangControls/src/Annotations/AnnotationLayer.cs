using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Annotations
{
    /// <summary>
    /// The layer over an image on which annotation renderers place their adorners (snap lines,
    /// grips).
    /// </summary>
    public class AnnotationLayer : Canvas
    {
    }
}
