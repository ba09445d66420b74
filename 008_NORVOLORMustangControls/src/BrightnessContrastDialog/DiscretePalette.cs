/*
 * Builds a horizontal brush of solid color bands, one per block, where each band's share of the
 * width is its Width divided by the total of all widths. Blocks is the XAML content property, so
 * blocks written inside the element fill it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    [ContentProperty("Blocks")]
    public class DiscretePalette : Palette
    {
        public IList<DiscretePaletteBlock> Blocks { get; set; }

        /// <summary>
        /// Initializes a new instance of the DiscretePalette class.
        /// </summary>
        public DiscretePalette()
        {
            Blocks = new List<DiscretePaletteBlock>();
        }

        /// <summary>
        /// Creates the brush.
        /// </summary>
        /// <returns>The new brush instance.</returns>
        public override Brush CreateBrush()
        {
            int n = 0;
            for (int i = 0; i < Blocks.Count; i++)
                n += Blocks[i].Width;
            int offset = 0;

            LinearGradientBrush linearBrush = new LinearGradientBrush();
            linearBrush.StartPoint = new Point(0, 0);
            linearBrush.EndPoint = new Point(1, 0);

            // Two stops of the same color per block give hard edges instead of blends. For
            // example, widths 1 and 3 give the first color at 0 and 0.25, then the second at 0.25
            // and 1.
            for (int i = 0; i < Blocks.Count; i++)
            {
                linearBrush.GradientStops.Add(new GradientStop(Blocks[i].Color, (double)offset / (double)n));
                offset += Blocks[i].Width;
                linearBrush.GradientStops.Add(new GradientStop(Blocks[i].Color, (double)offset / (double)n));
            }
            return linearBrush;
        }
    }
}
