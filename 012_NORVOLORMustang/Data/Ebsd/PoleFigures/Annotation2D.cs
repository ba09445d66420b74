using System.Windows;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// A direction's label at the outline of a pole figure.
    /// </summary>
    public class Annotation2D
    {
        /// <summary>Gets or sets the text (a minus marks an overbar).</summary>
        public string Text { get; set; }

        /// <summary>Gets or sets the point labelled, in the figure's drawing coordinates.</summary>
        public Point Position2D { get; set; }

        /// <summary>Gets or sets which side of the point the text goes; none hides it.</summary>
        public Neighborhood Offset { get; set; }
    }

    /// <summary>
    /// A side of a point.
    /// </summary>
    public enum Neighborhood
    {
        /// <summary>Nowhere.</summary>
        None,

        /// <summary>Left of the point.</summary>
        Left,

        /// <summary>Right of the point.</summary>
        Right,

        /// <summary>Above the point.</summary>
        Top,

        /// <summary>Below the point.</summary>
        Down
    }

    /// <summary>
    /// An inverse pole figure: sample directions in the crystal's standard triangle.
    /// </summary>
    public interface IInversePoleFigure
    {
    }

    /// <summary>
    /// The settings of an inverse pole figure.
    /// </summary>
    public class InversePoleFigureSettings
    {
    }
}
