using System.Collections.Generic;
using NORVOLOR.Mustang.EBSD.Common;

namespace NORVOLOR.Mustang.Controls.ImageKey.OFS
{
    /// <summary>
    /// What the special boundaries hover viewer shows: the pens of the special boundaries drawn.
    /// </summary>
    public class SpecialBoundariesHoverData
    {
        public string Title { get; set; }

        public IEnumerable<IBoundaryPen> Boundaries { get; set; }
    }
}
