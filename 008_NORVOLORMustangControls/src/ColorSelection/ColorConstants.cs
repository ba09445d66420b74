using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ColorSelection
{
    /// <summary>
    /// The preset colours of the colour combo box: the basic colours, then white and black.
    /// </summary>
    public static class ColorConstants
    {
        /// <summary>Gets new items of the preset colours.</summary>
        public static IEnumerable<ColorListItem> DefaultColors =>
            new[]
            {
                Colors.Red, Colors.Orange, Colors.Yellow, Colors.Lime, Colors.Green, Colors.Cyan,
                Colors.Blue, Colors.Magenta, Colors.Purple, Colors.Brown, Colors.Gray, Colors.White, Colors.Black
            }.Select(c => new ColorListItem(c, false)).ToList();
    }
}
