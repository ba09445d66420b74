/*
 * Converts between 8-bit RGB and HSB using the six-sector hexcone formula. Hue is in degrees, and
 * saturation and brightness run from 0 to 100. The colour controls use HSB2RGB for the marker
 * colour, the hue strip and the Red, Green and Blue outputs. GetHueValueForDisplay exposes RGB2HSB
 * to callers as a rounded hue.
 */
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ColorSelection
{
    public static class ColorUtilities
    {
        internal struct RGB
        {
            public byte R;
            public byte G;
            public byte B;

            public RGB(byte r, byte g, byte b)
            {
                this.R = r;
                this.G = g;
                this.B = b;
            }
        }

        internal struct HSB
        {
            public double H;
            public double S;
            public double B;

            public HSB(double h, double s, double b)
            {
                this.H = h;
                this.S = s;
                this.B = b;
            }
        }

        /// <summary>
        /// Truncates the hue to whole degrees and picks a sector from 0 to 5. For example, H 90, S
        /// 100, B 100 gives hi 1, f 0.5, v 1, p 0 and q 0.5, so r 127, g 255, b 0. Hue 360 lands in
        /// sector 0 like hue 0, and a negative hue matches no case and yields black. The byte casts
        /// truncate rather than round.
        /// </summary>
        internal static RGB HSB2RGB(HSB hsb)
        {
            int hue = (int)hsb.H;

            double hi = ((double)hue / 60) % 6;
            double f = ((double)hue / 60) - ((int)hue / 60);

            double v = hsb.B / 100;
            double p = v * (1.0 - (hsb.S / 100));
            double q = v * (1.0 - (f * (hsb.S / 100)));
            double t = v * (1.0 - ((1 - f) * (hsb.S / 100)));

            byte r = 0, g = 0, b = 0;

            switch ((int)hi)
            {
                case 0:
                    r = (byte)(255 * v);
                    g = (byte)(t * 255);
                    b = (byte)(255 * p);
                    break;

                case 1:
                    r = (byte)(255 * q);
                    g = (byte)(v * 255);
                    b = (byte)(255 * p);
                    break;

                case 2:
                    r = (byte)(255 * p);
                    g = (byte)(v * 255);
                    b = (byte)(255 * t);
                    break;

                case 3:
                    r = (byte)(255 * p);
                    g = (byte)(q * 255);
                    b = (byte)(255 * v);
                    break;

                case 4:
                    r = (byte)(255 * t);
                    g = (byte)(p * 255);
                    b = (byte)(255 * v);
                    break;

                case 5:
                    r = (byte)(255 * v);
                    g = (byte)(p * 255);
                    b = (byte)(255 * q);
                    break;
            }

            return new RGB(r, g, b);
        }

        /// <summary>
        /// Brightness is the largest channel as a percentage, and saturation is the spread between
        /// channels relative to that largest one. Black returns all zeros early, so nothing divides
        /// by a zero maximum, and greys (delta 0) get hue 0.
        /// </summary>
        internal static HSB RGB2HSB(RGB rgb)
        {
            double h, s, b;

            byte minValue = System.Math.Min(rgb.R, System.Math.Min(rgb.G, rgb.B));
            byte maxValue = System.Math.Max(rgb.R, System.Math.Max(rgb.G, rgb.B));

            b = ((double)maxValue / (double)255) * 100;

            double delta = maxValue - minValue;

            if (maxValue != 0)
            {
                s = 100 * delta / maxValue;
            }
            else
            {
                return new HSB(0, 0, 0);
            }

            if (delta != 0)
            {
                // The hue comes from which channel is largest. For (255, 128, 0) this gives (128 −
                // 0)/255 ≈ 0.502, which times 60 is about 30.1 degrees.
                if (maxValue == rgb.R)
                {
                    h = (rgb.G - rgb.B) / delta;
                }
                else if (maxValue == rgb.G)
                {
                    h = 2 + ((rgb.B - rgb.R) / delta);
                }
                else
                {
                    h = 4 + ((rgb.R - rgb.G) / delta);
                }
            }
            else
            {
                h = 0;
            }

            h = h * 60;
            // A red maximum with blue above green gives a negative hue, which is wrapped into
            // 0–360; (255, 0, 128) gives about −30.1, then 329.9.
            if (h < 0)
            {
                h = h + 360;
            }

            return new HSB(h, s, b);
        }

        public static double GetHueValueForDisplay(Color color)
        {
            var rgb = new RGB(color.R, color.G, color.B);
            // Rounds to a whole degree, so (255, 128, 0) is shown as 30.
            return System.Math.Round(RGB2HSB(rgb).H);
        }
    }
}
