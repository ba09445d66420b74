/*
 * Marks what the alternate Y axis serves, with Unknown as the zero default and Wds the other case.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NORVOLOR.Mustang.Controls.Spectrum.LabelLayout;
using NORVOLOR.Mustang.Data.Ed;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum AltYAxisUsage
    {
        Unknown,
        Wds
    }
}
