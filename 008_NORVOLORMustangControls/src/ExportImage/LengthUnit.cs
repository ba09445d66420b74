namespace NORVOLOR.Mustang.Controls.ExportImage
{
    /// <summary>
    /// A unit of length for export sizes, with its size in millimetres.
    /// </summary>
    public class LengthUnit
    {
        /// <summary>Initializes the unit.</summary>
        public LengthUnit(string name, string displayName, double millimetres)
        {
            Name = name;
            DisplayName = displayName;
            Millimetres = millimetres;
        }

        /// <summary>Gets the name stored in the settings.</summary>
        public string Name { get; }

        /// <summary>Gets the name shown to the user.</summary>
        public string DisplayName { get; }

        /// <summary>Gets the length of one unit in millimetres.</summary>
        public double Millimetres { get; }

        /// <summary>Converts a length in this unit to pixels at a resolution.</summary>
        public double ToPixels(double length, int dpi) => length * Millimetres / 25.4 * dpi;

        /// <inheritdoc />
        public override string ToString() => DisplayName;
    }
}
