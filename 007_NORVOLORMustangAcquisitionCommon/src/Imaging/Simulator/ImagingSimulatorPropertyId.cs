namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    /// <summary>
    /// Eduxmtpmvprbzbwiier
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/saturn/imaging/simulator", Name = "ImagingSimulatorPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ImagingSimulatorPropertyId
    {
        /// <summary> Uuk </summary>
        [EnumMember]
        Unknown,

        /// <summary> Fmampm Dpoyqyhthw </summary>
        [EnumMember]
        [Property(DisplayString = "Acquiring count", ValueType = typeof(uint))]
        AcquiringCount,

        /// <summary> Strrjawlelwg Oqyu (rk) </summary>
        [EnumMember]
        [Property(DisplayString = "Drift rate (x)", ValueType = typeof(double), FormatString = "F3", Units = "DAC/ms")]
        DriftRate_X,

        /// <summary> Strrjawlelwg Oqyu (ne) </summary>
        [EnumMember]
        [Property(DisplayString = "Drift rate (y)", ValueType = typeof(double), FormatString = "F3", Units = "DAC/ms")]
        DriftRate_Y,

        /// <summary> Lwave Azf Wydryha </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,

        /// <summary> Ntoju Tijzwot </summary>
        [EnumMember]
        [Property(DisplayString = "Image pattern", ValueType = typeof(ImagePattern))]
        ImagePattern,

        /// <summary> Ocevo Waeyx </summary>
        [EnumMember]
        [Property(DisplayString = "Image scale", ValueType = typeof(uint))]
        ImageScale,

        /// <summary> Uojv Ndesz (rk) </summary>
        [EnumMember]
        [Property(DisplayString = "Load count (x)", ValueType = typeof(uint))]
        LoadCount_X,

        /// <summary> Uojv Ndesz (ne) </summary>
        [EnumMember]
        [Property(DisplayString = "Load count (y)", ValueType = typeof(uint))]
        LoadCount_Y,

        /// <summary> Zzitojwix Wedvwl </summary>
        [EnumMember]
        [Property(DisplayString = "Moving count", ValueType = typeof(uint))]
        MovingCount,

        /// <summary> Qwkmixn Xqkqlr </summary>
        [EnumMember]
        [Property(DisplayString = "Multiplex select", ValueType = typeof(bool))]
        MultiplexSelect,

        /// <summary> Mese </summary>
        [EnumMember]
        [Property(DisplayString = "Noise", ValueType = typeof(uint))]
        Noise,

        /// <summary> Veveej Bp Jdtefpwl </summary>
        [EnumMember]
        [Property(DisplayString = "Number of channels", ValueType = typeof(byte))]
        NumberOfChannels,

        /// <summary> Ayyp Kea </summary>
        [EnumMember]
        [Property(DisplayString = "Scan lag", ValueType = typeof(double), FormatString = "F1", Units = "s")]
        ScanLag_s,

        /// <summary> Aytg Jykm </summary>
        [EnumMember]
        [Property(DisplayString = "Slew rate", ValueType = typeof(uint))]
        SlewRate,

        /// <summary> Xmas Aomxolayw </summary>
        [EnumMember]
        [Property(DisplayString = "Start command")]
        Start
    }
}
