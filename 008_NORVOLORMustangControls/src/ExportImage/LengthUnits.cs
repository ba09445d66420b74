/*
 * Defines the length units offered for export sizes. Each has an identifying name, a localized
 * display string and a scale whose values match millimetres per unit, with a pixel taken as 1/96
 * inch (about 0.2646).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Resources = NORVOLOR.Mustang.Controls.Properties.Resources;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    public static class LengthUnits
    {
        public static readonly LengthUnit Inches = new LengthUnit("Inches", Resources.ExportImageLengthUnitsInches, 25.4);

        public static readonly LengthUnit Centimeters = new LengthUnit("Centimeters", Resources.ExportImageLengthUnitsCentimeters, 10);

        public static readonly LengthUnit Millimeters = new LengthUnit("Millimeters", Resources.ExportImageLengthUnitsMillimeters, 1);

        public static readonly LengthUnit Pixels = new LengthUnit("Pixels", Resources.ExportImageLengthUnitsPixels, 25.4 / 96);

        /// <summary>
        /// Lists Pixels, Inches and Centimeters in that order; Millimeters is not included.
        /// </summary>
        public static readonly ReadOnlyCollection<LengthUnit> AllUnits = new List<LengthUnit> { Pixels, Inches, Centimeters }.AsReadOnly();
    }
}
