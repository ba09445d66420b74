/*
 * Builds a 256-entry color ramp that rises from black and turns it into a bitmap brush one pixel
 * high. Three channel ramps rise one after another. ChannelMix picks which of six orders maps them
 * onto red, green and blue, and setting it rebuilds the table at once.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    public class ThermalPalette : Palette
    {
        private const int NumLevels = 256;

        private int channelMix;
        public int ChannelMix
        {
            get { return channelMix; }
            set
            {
                // Values outside 0 to 5 (one per mixTable row) are ignored, and so is the current
                // value, so neither causes a rebuild.
                if (value >= 0 && value <= 5 && channelMix != value)
                {
                    channelMix = value;
                    GenerateColorTable();
                }
            }
        }

        private int[][] mixTable = new int[][]
        {
           new int[]{0,1,2},
           new int[]{0,2,1},
           new int[]{1,2,0},
           new int[]{1,0,2},
           new int[]{2,0,1},
           new int[]{2,1,0}
        };

        public ThermalPalette()
        {
            GenerateColorTable();
        }

        private void GenerateColorTable()
        {
            ColorTable = new Color[NumLevels];
            int[] p = new int[3];
            for (int i = 0; i < NumLevels; i++)
            {
                // d runs from 0 to 254. For example, i = 200 gives d = 199, so the three ramps are
                // 255, 238 and 87.
                int d = i * 255 / NumLevels;

                // The first ramp saturates at d = 128. The second stays zero up to d = 80, and the
                // third stays zero up to d = 170 and peaks at 252.
                p[0] = d * 2;
                if (p[0] > 255)
                    p[0] = 255;

                p[1] = (d - 80) * 2;
                if (p[1] < 0)
                    p[1] = 0;
                if (p[1] > 255)
                    p[1] = 255;

                p[2] = (d - 170) * 3;
                if (p[2] < 0)
                    p[2] = 0;
                if (p[2] > 255)
                    p[2] = 255;

                ColorTable[i] = new Color
                {
                    R = (Byte)p[mixTable[channelMix][0]],
                    G = (Byte)p[mixTable[channelMix][1]],
                    B = (Byte)p[mixTable[channelMix][2]],
                    A = 255
                };
            }
        }

        public override Brush CreateBrush()
        {
            byte[] pixels = new byte[NumLevels * 4];
            for (int i = 0; i < NumLevels; i++)
            {
                // Bytes are written in blue, green, red order for Bgr32, whose fourth byte is
                // unused. The stride is 256 × 4 bytes.
                pixels[4 * i] = ColorTable[i].B;
                pixels[4 * i + 1] = ColorTable[i].G;
                pixels[4 * i + 2] = ColorTable[i].R;
                pixels[4 * i + 3] = 255;
            }

            BitmapSource source = BitmapSource.Create(NumLevels, 1, 96, 96, PixelFormats.Bgr32, null,
                pixels, NumLevels * 4);
            ImageBrush brush = new ImageBrush(source);

            return brush;
        }
    }
}
