namespace NORVOLOR.Mustang.SpectrumAnalysis.Interfaces
{
    /// <summary>
    /// The X-ray lines a peak can be labelled with.
    /// </summary>
    public enum XrayLineCode
    {
        /// <summary>No line.</summary>
        Undefined,

        /// <summary>K alpha.</summary>
        Ka,

        /// <summary>K beta.</summary>
        Kb,

        /// <summary>L alpha.</summary>
        La,

        /// <summary>L beta.</summary>
        Lb,

        /// <summary>L gamma.</summary>
        Lg,

        /// <summary>L l.</summary>
        Ll,

        /// <summary>L eta.</summary>
        Ln,

        /// <summary>M alpha.</summary>
        Ma,

        /// <summary>M beta.</summary>
        Mb,

        /// <summary>M gamma.</summary>
        Mg
    }

    /// <summary>
    /// Facts about X-ray lines.
    /// </summary>
    public static class XrayDatabase
    {
        /// <summary>True for the alpha lines, the strongest of each shell.</summary>
        public static bool IsAlphaLine(XrayLineCode lineCode) =>
            lineCode == XrayLineCode.Ka || lineCode == XrayLineCode.La || lineCode == XrayLineCode.Ma;

        /// <summary>True for the beta lines.</summary>
        public static bool IsBetaLine(XrayLineCode lineCode) =>
            lineCode == XrayLineCode.Kb || lineCode == XrayLineCode.Lb || lineCode == XrayLineCode.Mb;

        /// <summary>The lightest element with an X-ray line an energy-dispersive detector sees (beryllium).</summary>
        public static short MinAtomicNumber() => 4;

        /// <summary>The heaviest element with line data.</summary>
        public static short MaxAtomicNumber() => (short)XrayLineEnergies.LAlpha.Length;
    }
}
