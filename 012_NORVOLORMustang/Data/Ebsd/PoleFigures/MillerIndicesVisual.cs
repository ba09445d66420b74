using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// Miller indices as text: [uvw] for a direction, (hkl) for a plane, &lt;uvw&gt; and {hkl} for
    /// their families; in the hexagonal Laue groups, four Miller-Bravais indices if asked.
    /// </summary>
    public static class MillerIndicesVisual
    {
        /// <summary>
        /// The indices as text. Negative indices are written with an overbar if asked, else with a
        /// minus sign. Four indices are used only for the trigonal and hexagonal Laue groups (6 to 9
        /// of the 11, numbered from 1 for -1 to 11 for m-3m).
        /// </summary>
        public static FormattedText GetFormattedText(int[] indices, int laueGroup, bool useFourIndices, bool isPlane, bool withBrackets,
            bool isFamily, Typeface typeface, double fontSize, Brush foreground, FlowDirection flowDirection, bool negativeWithOverbar)
        {
            var values = useFourIndices && laueGroup >= 6 && laueGroup <= 9 ? ToFourIndices(indices, isPlane) : indices;

            // Indices of more than one digit are separated by spaces.
            string separator = values.Any(v => Math.Abs(v) > 9) ? " " : string.Empty;
            var text = new StringBuilder();
            var overbars = new List<KeyValuePair<int, int>>();
            if (withBrackets)
            {
                text.Append(isFamily ? (isPlane ? "{" : "<") : (isPlane ? "(" : "["));
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                {
                    text.Append(separator);
                }
                string digits = Math.Abs(values[i]).ToString(CultureInfo.InvariantCulture);
                if (values[i] < 0)
                {
                    if (negativeWithOverbar)
                    {
                        overbars.Add(new KeyValuePair<int, int>(text.Length, digits.Length));
                    }
                    else
                    {
                        text.Append('-');
                    }
                }
                text.Append(digits);
            }
            if (withBrackets)
            {
                text.Append(isFamily ? (isPlane ? "}" : ">") : (isPlane ? ")" : "]"));
            }

            var formattedText = new FormattedText(text.ToString(), CultureInfo.InvariantCulture, flowDirection, typeface, fontSize, foreground, 1.0);
            foreach (var overbar in overbars)
            {
                formattedText.SetTextDecorations(TextDecorations.OverLine, overbar.Key, overbar.Value);
            }
            return formattedText;
        }

        /// <summary>
        /// The four Miller-Bravais indices of three Miller indices: a plane (hkl) becomes (hkil)
        /// with i = -(h + k); a direction [UVW] becomes [uvtw] with u = 2U - V, v = 2V - U,
        /// t = -(u + v), w = 3W, reduced by their common divisor.
        /// </summary>
        private static int[] ToFourIndices(int[] indices, bool isPlane)
        {
            if (isPlane)
            {
                return new[] { indices[0], indices[1], -(indices[0] + indices[1]), indices[2] };
            }

            int u = 2 * indices[0] - indices[1];
            int v = 2 * indices[1] - indices[0];
            var result = new[] { u, v, -(u + v), 3 * indices[2] };
            int divisor = result.Aggregate(0, (g, x) => Gcd(g, Math.Abs(x)));
            return divisor > 1 ? result.Select(x => x / divisor).ToArray() : result;
        }

        private static int Gcd(int a, int b)
        {
            return b == 0 ? a : Gcd(b, a % b);
        }
    }
}
