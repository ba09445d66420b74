using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Data.Linescan;

namespace NORVOLOR.Mustang.Controls.Linescan.InteractionTools
{
    /// <summary>
    /// One line's value under the info cursor, with the pen the line is drawn with.
    /// </summary>
    public class InfoCursorDetailItem
    {
        /// <summary>Gets or sets the point under the cursor (distance, value).</summary>
        public Point DataValue { get; set; }

        /// <summary>Gets or sets the line's pen.</summary>
        public Pen LinePen { get; set; }

        /// <summary>Gets or sets the line.</summary>
        public LinescanData LinescanData { get; set; }
    }
}
