using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Base class for axis labels
    /// </summary>
    public abstract class AxisLabel
    {
        /// <summary>
        /// Axis that this label is for
        /// </summary>
        private Axis parent;

        /// <summary>
        /// Initial Height of the axis label
        /// </summary>
        public abstract double Height { get; }

        /// <summary>
        /// Initial width of the axis label
        /// </summary>
        public abstract double Width { get; }

        /// <summary>
        /// Renders the label at the position given
        /// </summary>
        /// <param name="drawingContext">Drawing context to paint the label on</param>
        /// <param name="position">Position in device independent pixels to render the label at</param>
        public abstract void Render(DrawingContext drawingContext, Point position);

        /// <summary>
        /// Constructs a new axis label for the given axis
        /// </summary>
        /// <param name="parent">axis this is a label for</param>
        protected AxisLabel(Axis parent)
        {
            // The axis is kept rather than its font settings, so every text helper below reads the
            // axis's current font, size, brush and flow direction at the time of the call.
            this.parent = parent;
        }

        /// <summary>
        /// Axis that this label corresponds to
        /// </summary>
        protected Axis Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Gets a typeface matching the properties of the parent axis
        /// </summary>
        /// <returns>typeface for the parent axis</returns>
        protected Typeface GetTypeface()
        {

            return GetTypeface(parent.FontFamily);

        }

        /// <summary>
        /// get typeface for parent but with a different  fontFamily
        /// </summary>
        /// <param name="fontFamily">font family to use instead of the parent's</param>
        /// <returns></returns>
        protected Typeface GetTypeface(FontFamily fontFamily) {

            // Only the family can vary; style, weight and stretch always come from the axis.
            return new Typeface(
                 fontFamily,
                 parent.FontStyle,
                 parent.FontWeight,
                 parent.FontStretch);

       }

       /// <summary>
       /// Gets a FormattedText("normal") object with a given string to use to measure dimensions and to draw
       /// </summary>
       /// <param name="text">string to store in the object</param>
       /// <returns></returns>
       protected FormattedText GetFormattedTextNormal(string text)
        {

            // Text is formatted with the current culture and laid out at one pixel per device
            // independent unit, whatever the display scaling.
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                parent.FlowDirection,
                GetTypeface(),
                parent.FontSize,
                parent.Foreground,
                1.0);

        }

        /// <summary>
        /// Gets a FormattedText("exp") object with a given string to use to measure dimensions and to draw
        /// </summary>
        /// <param name="text">string to store in the object</param>
        /// <returns></returns>
        protected FormattedText GetFormattedTextExp(string text)
        {

            // Exponent text is two thirds of the axis font size: a 12 unit axis font gives 8
            // units, a 10 unit one about 6.67.
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                parent.FlowDirection,
                GetTypeface(),
                2 * parent.FontSize / 3 ,
                parent.Foreground,
                1.0);

        }


        /// <summary>
        /// Gets a FormattedText("normal") object with a specific symbol to use to measure dimensions and to draw
        /// </summary>
        /// <param name="text">string to store in the object</param>
        /// <returns></returns>
        protected FormattedText GetFormattedTextSym(string text)
        {

            // Same size as normal text, but in the Symbol font family while keeping the axis's
            // style, weight and stretch.
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                parent.FlowDirection,
                GetTypeface(new FontFamily("Symbol")),
                parent.FontSize,
                parent.Foreground,
                1.0);

        }

        /// <summary>
        /// A string representing all of the formatting
        /// </summary>
        public virtual string FormattedString
        {
            // Subclasses that do not override this report no formatting.
            get { return string.Empty; }
        }
    }
}
