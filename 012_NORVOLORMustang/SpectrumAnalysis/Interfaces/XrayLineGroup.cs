namespace NORVOLOR.Mustang.SpectrumAnalysis.Interfaces
{
    /// <summary>
    /// The groups of X-ray lines a spectrum marks, by shell and line family.
    /// </summary>
    public enum XrayLineGroup
    {
        /// <summary>No group.</summary>
        None,

        /// <summary>K alpha.</summary>
        KA,

        /// <summary>K beta.</summary>
        KB,

        /// <summary>K gamma.</summary>
        KG,

        /// <summary>L alpha.</summary>
        LA,

        /// <summary>L beta.</summary>
        LB,

        /// <summary>L gamma.</summary>
        LG,

        /// <summary>L l.</summary>
        LL,

        /// <summary>L eta.</summary>
        LN,

        /// <summary>The M lines together.</summary>
        M,

        /// <summary>M alpha.</summary>
        MA,

        /// <summary>M beta.</summary>
        MB,

        /// <summary>M gamma.</summary>
        MG,

        /// <summary>Secondary fluorescence.</summary>
        Fluorescence
    }

    /// <summary>
    /// The line series a quantification uses for an element (K, L or M); shown as its main line's group.
    /// </summary>
    public struct QuantLineType
    {
        private readonly XrayLineGroup group;

        private QuantLineType(XrayLineGroup group)
        {
            this.group = group;
        }

        /// <summary>Gets no series.</summary>
        public static QuantLineType None => new QuantLineType(XrayLineGroup.None);

        /// <summary>Gets the K series.</summary>
        public static QuantLineType K => new QuantLineType(XrayLineGroup.KA);

        /// <summary>Gets the L series.</summary>
        public static QuantLineType L => new QuantLineType(XrayLineGroup.LA);

        /// <summary>Gets the M series.</summary>
        public static QuantLineType M => new QuantLineType(XrayLineGroup.M);

        /// <summary>The group of the series' main line.</summary>
        public static implicit operator XrayLineGroup(QuantLineType line) => line.group;

        /// <summary>True for the same series.</summary>
        public static bool operator ==(QuantLineType left, QuantLineType right) => left.group == right.group;

        /// <summary>True for different series.</summary>
        public static bool operator !=(QuantLineType left, QuantLineType right) => left.group != right.group;

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is QuantLineType other && other.group == group;

        /// <inheritdoc />
        public override int GetHashCode() => group.GetHashCode();

        /// <inheritdoc />
        public override string ToString() => group == XrayLineGroup.None ? "None" : group.ToString().Substring(0, 1);
    }
}
