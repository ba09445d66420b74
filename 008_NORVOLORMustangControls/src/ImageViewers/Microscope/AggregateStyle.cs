using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope
{
    /// <summary>
    /// The style of annotations that the style dialog edits: line width and colour, font size and
    /// colour.
    /// </summary>
    public class AggregateStyle
    {
        public double LineWidth { get; set; }

        public Color LineColor { get; set; }

        public double FontSize { get; set; }

        public Color FontColor { get; set; }
    }
}
