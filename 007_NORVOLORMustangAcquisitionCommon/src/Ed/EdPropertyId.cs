/*
 * Enumerates the property identifiers of the Ed namespace. Each member but Unknown carries a
 * Property attribute that gives display text and, for some members, units, a numeric format string
 * and the .NET type of the value. Data contract serialization and Json.NET's StringEnumConverter
 * both write members by name, so the names are the wire format. The integer values are implicit
 * and count up from Unknown = 0 in declaration order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// Both attributes make the member name, not its integer, what goes over the wire. Renaming a
    /// member breaks JSON and data contract peers that still send the old name. Reordering leaves
    /// serialized text unchanged but shifts the integers seen by casts or by anything that stores
    /// the number.
    /// </summary>
    [DataContract(Namespace = "http://analyzer.example/saturn/common/ed", Name = "EdPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EdPropertyId
    {
        /// <summary>
        /// As the zero value, Unknown is what an unassigned field of this type holds, so an id that
        /// was never set reads as Unknown. It is the only member without a Property attribute.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// From here the numbering is implicit: AcquisitionMode is 1, AcquisitionStatus 2,
        /// AcquisitionState 3 and AdcCurrentValue 4, so inserting a member above any entry
        /// renumbers every entry after it. In typeof(AcquisitionMode) the name refers to the type,
        /// not to this member, because typeof only looks up types.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Acquisition mode", ValueType = typeof(AcquisitionMode))]
        AcquisitionMode,

        [EnumMember]
        [Property(DisplayString = "Acquisition status", ValueType = typeof(AcquisitionStatus))]
        AcquisitionStatus,

        [EnumMember]
        [Property(DisplayString = "Acquisition state", ValueType = typeof(AcquisitionState))]
        AcquisitionState,

        [EnumMember]
        [Property(DisplayString = "ADC current value", ValueType = typeof(int))]
        AdcCurrentValue,

        /// <summary>
        /// f3 is the standard .NET fixed-point format with three decimals, so 1.23456 formats as
        /// 1.235. The value itself is a double measured in volts.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "ADC full range voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        AdcFullRangeVoltage,

        [EnumMember]
        [Property(DisplayString = "ADC maximum value", ValueType = typeof(int))]
        AdcMaximumValue,

        [EnumMember]
        [Property(DisplayString = "ADC minimum value", ValueType = typeof(int))]
        AdcMinimumValue,

        /// <summary>
        /// This entry, like GenerateDiagnosticInterrupt and ResetSerialDecode, has display text
        /// ending in "command" and sets no ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "ADC min/max reset command")]
        AdcMinMaxReset,

        [EnumMember]
        [Property(DisplayString = "ADC sample count", ValueType = typeof(uint))]
        AdcSampleCount,

        [EnumMember]
        [Property(DisplayString = "ADC sample period", ValueType = typeof(AdcSamplePeriod))]
        AdcSamplePeriod,

        [EnumMember]
        [Property(DisplayString = "ADC sample select", ValueType = typeof(AdcSampleSelectMode))]
        AdcSampleSelectMode,

        [EnumMember]
        [Property(DisplayString = "ADC sampling active", ValueType = typeof(bool))]
        AdcSamplingActive,

        [EnumMember]
        [Property(DisplayString = "ADC sampling rate", ValueType = typeof(uint))]
        AdcSamplingRate,

        [EnumMember]
        [Property(DisplayString = "ADC status", ValueType = typeof(AdcStatus))]
        AdcStatus,

        /// <summary>
        /// Units and FormatString are set but ValueType is not, a pattern shared with
        /// DetectorCurrent, DetectorP24V and RampDiagnostic. Under f1 a reading of 23.46 formats as
        /// 23.5, and the °C text needs a file encoding that keeps the degree sign.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Ambient temperature", Units = "°C", FormatString = "f1")]
        AmbientTemperature,

        [EnumMember]
        [Property(DisplayString = "BLR factor", ValueType = typeof(uint))]
        BLRFactor,

        [EnumMember]
        [Property(DisplayString = "Connected detector type", ValueType = typeof(EdDetectorType))]
        ConnectedDetectorType,

        /// <summary>
        /// The byte count is typed ulong, which is wider than the uint and int used by the other
        /// counts in this list.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Data bytes sent", Units = "Bytes", ValueType = typeof(ulong))]
        DataBytesSent,

        [EnumMember]
        [Property(DisplayString = "Data port number", ValueType = typeof(int))]
        DataPortNumber,

        /// <summary>
        /// Deadtime_Ed and Deadtime_System differ only by the suffix after the underscore, which
        /// the display text repeats in parentheses. Both are percentages held as double.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Deadtime (ed)", Units = "%", ValueType = typeof(double))]
        Deadtime_Ed,

        [EnumMember]
        [Property(DisplayString = "Deadtime (system)", Units = "%", ValueType = typeof(double))]
        Deadtime_System,

        [EnumMember]
        [Property(DisplayString = "Detector connector label", ValueType = typeof(string))]
        DetectorConnectorLabel,

        [EnumMember]
        [Property(DisplayString = "Detector current", Units = "A", FormatString = "f3")]
        DetectorCurrent,

        [EnumMember]
        [Property(DisplayString = "Detector overloaded", ValueType = typeof(bool))]
        DetectorOverloaded,

        [EnumMember]
        [Property(DisplayString = "Detector overload enable ", ValueType = typeof(bool))]
        DetectorOverloadEnable,

        /// <summary>
        /// Units is free text here rather than a single unit symbol, so code that shows units has
        /// to accept arbitrary strings.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector overload limit", Units = "Restores per 16ms", ValueType = typeof(uint))]
        DetectorOverloadLimit,

        /// <summary>
        /// The _s suffix matches Units "s", as it does on the other time entries below. The _cps,
        /// _sps and _rps suffixes also match their Units, so a name suffix and its Units string
        /// should be changed together.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector overload period", Units = "s", ValueType = typeof(double))]
        DetectorOverloadPeriod_s,

        [EnumMember]
        [Property(DisplayString = "Detector overload threshold", Units = "MeV/s", ValueType = typeof(double))]
        DetectorOverloadThreshold,

        [EnumMember]
        [Property(DisplayString = "Detector +24V", Units = "V", FormatString = "f3")]
        DetectorP24V,

        [EnumMember]
        [Property(DisplayString = "Detector power enable", ValueType = typeof(IoState))]
        DetectorPowerEnable,

        /// <summary>
        /// The type is written as PropertyBag.PropertyBag because, inside this namespace, a bare
        /// PropertyBag resolves to the sibling namespace of that name rather than to the class it
        /// contains.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector properties", ValueType = typeof(PropertyBag.PropertyBag))]
        DetectorProperties,

        /// <summary>
        /// This segment index is a byte, as is NumberOfSegments further down, so both are limited
        /// to the range 0 to 255.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector segment index", ValueType = typeof(byte))]
        DetectorSegmentIndex,

        [EnumMember]
        [Property(DisplayString = "Digital fine gain", ValueType = typeof(double))]
        DigitalFineGain,

        [EnumMember]
        [Property(DisplayString = "Ds hold state", ValueType = typeof(bool))]
        DsHoldState,

        [EnumMember]
        [Property(DisplayString = "Ds slow state", ValueType = typeof(bool))]
        DsSlowState,

        /// <summary>
        /// DumpAllRegisters sets no ValueType, while the Dump entries that follow it are bool
        /// flags.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,

        [EnumMember]
        [Property(DisplayString = "Dump register writes", ValueType = typeof(bool))]
        DumpRegisterWrites,

        [EnumMember]
        [Property(DisplayString = "Dump state changes", ValueType = typeof(bool))]
        DumpStateChanges,

        [EnumMember]
        [Property(DisplayString = "Ed channel number", ValueType = typeof(int))]
        EdChannelNumber,

        /// <summary>
        /// The ValueType has the same name as this member. The display text says the type holds
        /// both rates and times.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Ed monitor data (rates and times)", ValueType = typeof(EdMonitorData))]
        EdMonitorData,

        [EnumMember]
        [Property(DisplayString = "Enabled", ValueType = typeof(bool))]
        Enabled,

        /// <summary>
        /// The value is an EnergyRange rather than a number, and its Units string is keV.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Energy range", Units = "keV", ValueType = typeof(EnergyRange))]
        EnergyRange,

        [EnumMember]
        [Property(DisplayString = "File port number", ValueType = typeof(int))]
        FilePortNumber,

        [EnumMember]
        [Property(DisplayString = "Fixed gain", ValueType = typeof(double))]
        FixedGain,

        [EnumMember]
        [Property(DisplayString = "Generate diagnostic interrupt command")]
        GenerateDiagnosticInterrupt,

        [EnumMember]
        [Property(DisplayString = "Input buffer enable", ValueType = typeof(bool))]
        InputBufferEnable,

        /// <summary>
        /// The display text and Units contain the non-ASCII µ sign, which, like °C above, depends
        /// on the file encoding.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Input µV per eV", Units = "µV", ValueType = typeof(double))]
        InputMicroVoltsPerElectronVolt,

        [EnumMember]
        [Property(DisplayString = "Input rate", Units = "cps", ValueType = typeof(double))]
        InputRate_cps,

        [EnumMember]
        [Property(DisplayString = "Input source", ValueType = typeof(InputSource))]
        InputSource,

        [EnumMember]
        [Property(DisplayString = "Livetime mode", ValueType = typeof(LivetimeMode))]
        LivetimeMode,

        [EnumMember]
        [Property(DisplayString = "Low mag interlock enable", ValueType = typeof(bool))]
        LowMagInterlockEnable,

        [EnumMember]
        [Property(DisplayString = "Measured livetime", Units = "s", ValueType = typeof(double))]
        MeasuredLivetime_s,

        [EnumMember]
        [Property(DisplayString = "Measured realtime", Units = "s", ValueType = typeof(double))]
        MeasuredRealtime_s,

        [EnumMember]
        [Property(DisplayString = "Measurement scaling", ValueType = typeof(uint))]
        MeasurementScaling,

        [EnumMember]
        [Property(DisplayString = "Noise sample rate", Units = "sps", ValueType = typeof(double))]
        NoiseSampleRate_sps,

        [EnumMember]
        [Property(DisplayString = "Noise sampling enable", ValueType = typeof(bool))]
        NoiseSamplingEnable,

        [EnumMember]
        [Property(DisplayString = "Noise sampling period", Units = "s", ValueType = typeof(double))]
        NoiseSamplingPeriod_s,

        [EnumMember]
        [Property(DisplayString = "Number of detector segments", ValueType = typeof(byte))]
        NumberOfSegments,

        [EnumMember]
        [Property(DisplayString = "Output rate", Units = "cps", ValueType = typeof(double))]
        OutputRate_cps,

        [EnumMember]
        [Property(DisplayString = "Output stream options", ValueType = typeof(OutputStreamOptions))]
        OutputStreamOptions,

        [EnumMember]
        [Property(DisplayString = "Over restore sense", ValueType = typeof(bool))]
        OverRestoreSense,

        [EnumMember]
        [Property(DisplayString = "Peaking time", Units = "s", ValueType = typeof(double))]
        PeakingTime_s,

        [EnumMember]
        [Property(DisplayString = "Power enable", ValueType = typeof(bool))]
        PowerEnable,

        [EnumMember]
        [Property(DisplayString = "Preset time", Units = "s", ValueType = typeof(double))]
        PresetTime_s,

        [EnumMember]
        [Property(DisplayString = "Preset time mode", ValueType = typeof(PresetTimeMode))]
        PresetTimeMode,

        [EnumMember]
        [Property(DisplayString = "Preset time select", ValueType = typeof(bool))]
        PresetTimeSelect,

        [EnumMember]
        [Property(DisplayString = "Ramp diagnostic", Units = "V", FormatString = "f3")]
        RampDiagnostic,

        [EnumMember]
        [Property(DisplayString = "Ramp lower level", ValueType = typeof(int))]
        RampLowerLevel,

        [EnumMember]
        [Property(DisplayString = "Ramp upper level", ValueType = typeof(int))]
        RampUpperLevel,

        /// <summary>
        /// Recognition channels 0, 1 and 2 each have three entries: an enable flag, a length in
        /// seconds and a uint threshold. Adding a channel therefore needs all three entries.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Recognition channel 0 enable", ValueType = typeof(bool))]
        RecognitionChannel0Enable,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 0 length", Units = "s", ValueType = typeof(double))]
        RecognitionChannel0Length_s,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 0 threshold", ValueType = typeof(uint))]
        RecognitionChannel0Threshold,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 1 enable", ValueType = typeof(bool))]
        RecognitionChannel1Enable,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 1 length", Units = "s", ValueType = typeof(double))]
        RecognitionChannel1Length_s,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 1 threshold", ValueType = typeof(uint))]
        RecognitionChannel1Threshold,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 2 enable", ValueType = typeof(bool))]
        RecognitionChannel2Enable,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 2 length", Units = "s", ValueType = typeof(double))]
        RecognitionChannel2Length_s,

        [EnumMember]
        [Property(DisplayString = "Recognition channel 2 threshold", ValueType = typeof(uint))]
        RecognitionChannel2Threshold,

        [EnumMember]
        [Property(DisplayString = "Recognition width enable", ValueType = typeof(bool))]
        RecognitionWidthEnable,

        [EnumMember]
        [Property(DisplayString = "Recognition width limit", Units = "s", ValueType = typeof(double))]
        RecognitionWidthLimit_s,

        [EnumMember]
        [Property(DisplayString = "Reject counting diagnostic enable", ValueType = typeof(bool))]
        RejectCountingDiagnosticEnable,

        [EnumMember]
        [Property(DisplayString = "Reset serial decode command")]
        ResetSerialDecode,

        /// <summary>
        /// The value is a RestoreMode enum. The restore entries that follow are the protect time in
        /// seconds, the rate in rps and the bool sense flag.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Restore mode", ValueType = typeof(RestoreMode))]
        RestoreMode,

        [EnumMember]
        [Property(DisplayString = "Restore protect time", Units = "s", ValueType = typeof(double))]
        RestoreProtectTime_s,

        [EnumMember]
        [Property(DisplayString = "Restore rate", Units = "rps", ValueType = typeof(double))]
        RestoreRate_rps,

        [EnumMember]
        [Property(DisplayString = "Restore sense", ValueType = typeof(bool))]
        RestoreSense,

        [EnumMember]
        [Property(DisplayString = "Slave mode", ValueType = typeof(bool))]
        SlaveMode,

        [EnumMember]
        [Property(DisplayString = "Step settling time", Units = "s", ValueType = typeof(double))]
        StepSettlingTime_s,

        /// <summary>
        /// ThrowException, like the two entries after it, has display text only and no ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Throw Exception")]
        ThrowException,

        /// <summary>
        /// These last entries break the alphabetical order of the list above. New ids added after
        /// ResetAdcDevice leave every existing integer value unchanged.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Auto-detect detector")]
        AutodetectDetector,

        /// <summary>
        /// As the last member, ResetAdcDevice holds the highest implicit value in the enum.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Reset adc device")]
        ResetAdcDevice
    }
}
