using System.Collections.Generic;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    /// <summary>
    /// Base for palettes that supply a brush and, optionally, a per-index colour table.
    /// </summary>
    public abstract class Palette
    {
        private IList<Color> colorTable;
        private string name;

        /// <summary>
        /// Gets a value indicating the single color value associated with a given value.
        /// </summary>
        /// <param name="index">An integer specifying the index.</param>
        /// <returns>The color represented by the index.</returns>
        public Color this[int index]
        {
            // ColorTable is assigned only by derived classes. ThermalPalette fills it with 256
            // entries, and any index outside the table throws.
            get { return colorTable[index]; }
        }

        protected IList<Color> ColorTable
        {
            get { return colorTable; }
            set { colorTable = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Creates a brush for specified palette.
        /// </summary>
        /// <returns>The new brush instance.</returns>
        public abstract Brush CreateBrush();
    }
}
