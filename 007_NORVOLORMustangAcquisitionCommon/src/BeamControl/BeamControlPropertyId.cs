namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    /// <summary>
    /// The beam control property id.
    /// </summary>
    [DataContract(Name = "BeamControlPropertyId", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BeamControlPropertyId
    {
        /// <summary>
        /// Unknown value
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Abort command.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Abort command")]
        Abort,

        /// <summary>
        /// Beam blank enable.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam blank enable",
            ValueType = typeof(bool))]
        BeamBlankEnable,

        /// <summary>
        /// Beam control state - primary.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam control state (primary)",
            ValueType = typeof(BeamControlStates))]
        BeamControlState_Primary,

        /// <summary>
        /// Beam control state - secondary.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam control state (secondary)",
            ValueType = typeof(BeamControlStates))]
        BeamControlState_Secondary,

        /// <summary>
        /// Beam control status.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam control status",
            ValueType = typeof(BeamControlStatus))]
        BeamControlStatus,

        /// <summary>
        /// Beam offset settings.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam offset settings",
            ValueType = typeof(BeamOffsetSettings))]
        BeamOffsetSettings,

        /// <summary>
        /// Beam offset state.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Beam offset state",
            ValueType = typeof(BeamOffsetState))]
        BeamOffsetState,
        
        /// <summary>
        /// Chord length pixels.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord length pixels",
            Units = "pixels",
            ValueType = typeof(uint))]
        ChordLengthPixels,

        /// <summary>
        /// Chord repeat.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord repeat",
            ValueType = typeof(uint))]
        ChordRepeat,

        /// <summary>
        /// Chord start.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Chord start")]
        ChordStart,

        /// <summary>
        /// Chord start pause.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord start pause",
            Units = "µs",
            ValueType = typeof(uint))]
        ChordStartPause,

        /// <summary>
        /// Chord start (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord start (X)",
            Units = "Dac position",
            ValueType = typeof(uint))]
        ChordStart_X,

        /// <summary>
        /// Chord start (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord start (Y)",
            Units = "Dac position",
            ValueType = typeof(uint))]
        ChordStart_Y,

        /// <summary>
        /// Chord trigger pixel.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Chord trigger pixel",
            ValueType = typeof(uint))]
        ChordTriggerPixel,

        /// <summary>
        /// Circuit gain - X gain.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "CircuitGain Gain X",
            ValueType = typeof(double))]
        CircuitGain_Gain_X,

        /// <summary>
        /// Circuit gain - Y gain.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "CircuitGain Gain Y",
            ValueType = typeof(double))]
        CircuitGain_Gain_Y,

        /// <summary>
        /// Circuit gain -  X offset.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "CircuitGain Offset X",
            ValueType = typeof(double))]
        CircuitGain_Offset_X,

        /// <summary>
        /// Circuit gain - Y offset.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "CircuitGain Offset Y",
            ValueType = typeof(double))]
        CircuitGain_Offset_Y,

        /// <summary>
        /// CRT blank enable.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Crt blank enable",
            ValueType = typeof(bool))]
        CrtBlankEnable,

        /// <summary>
        /// CRT blank length.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Crt blank length",
            Units = "µs",
            ValueType = typeof(double))]
        CrtBlankLength,

        /// <summary>
        /// The current Dac position
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Current dac position",
            ValueType = typeof(DacPosition))]
        CurrentDacPosition,

        /// <summary>
        /// Current virtual Dac Offset (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Current virtual dac offset (X)",
            ValueType = typeof(uint))]
        CurrentVirtualDacOffset_X,

        /// <summary>
        /// Current virtual Dac Offset (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Current virtual dac offset (Y)",
            ValueType = typeof(uint))]
        CurrentVirtualDacOffset_Y,

        /// <summary>
        /// Dac reset - is held at whatever the current value is.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "DAC reset",
            ValueType = typeof(bool))]
        DacReset,

        /// <summary>
        /// Dac space offset (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "DAC space virtual offset X",
            ValueType = typeof(int))]
        DacSpaceVirtualOffset_X,

        /// <summary>
        /// Dac space offset (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "DAC space virtual offset Y",
            ValueType = typeof(int))]
        DacSpaceVirtualOffset_Y,

        /// <summary>
        /// Diagnostic signal routing to inputs 1 and 2.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Diagnostic signal routing to inputs 1 & 2",
            ValueType = typeof(bool))]
        DiagnosticSignalRouting_Inputs_1_2,

        /// <summary>
        /// Diagnostic signal routing to inputs 3 and 4.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Diagnostic signal routing to inputs 3 & 4",
            ValueType = typeof(bool))]
        DiagnosticSignalRouting_Inputs_3_4,

        /// <summary>
        /// EBSD drift correction offset.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Drift correction offset",
            ValueType = typeof(DriftCorrectionOffset))]
        DriftCorrectionOffset,

        /// <summary>
        /// Dump all registers.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,

        /// <summary>
        /// Dump drift parameter changes.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Dump drift parameter changes",
            ValueType = typeof(bool))]
        DumpDriftParameterChanges,

        /// <summary>
        /// Dump register writes.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Dump register writes",
            ValueType = typeof(bool))]
        DumpRegisterWrites,

        /// <summary>
        /// Dump state changes.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Dump state changes",
            ValueType = typeof(bool))]
        DumpStateChanges,

        /// <summary>
        /// Dwell in microseconds
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dwell", Units = "us", ValueType = typeof(double))]
        Dwell_us,

        /// <summary>
        /// External control.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "External control",
            ValueType = typeof(bool))]
        ExternalControl,

        /// <summary>
        /// External drive voltage select.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "External drive voltage select",
            ValueType = typeof(bool))]
        ExternalDriveVoltageSelect,

        /// <summary>
        /// External mains sync signal detected.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "External mains sync signal detected",
            ValueType = typeof(bool))]
        ExternalMainsSyncSignalDetected,

        /// <summary>
        /// External output sense.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "External output sense",
            ValueType = typeof(bool))]
        ExternalOutputSense,

        /// <summary>
        /// Field active signal.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Field active signal",
            ValueType = typeof(bool))]
        FieldActiveSignal,

        /// <summary>
        /// Fire diagnostic interrupt.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Fire diagnostic interrupt")]
        FireDiagnosticInterrupt,

        /// <summary>
        /// Gain voltage (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Gain voltage (X)",
            Units = "Volts",
            ValueType = typeof(double))]
        GainVoltage_X,

        /// <summary>
        /// Gain voltage (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Gain voltage (Y)",
            Units = "Volts",
            ValueType = typeof(double))]
        GainVoltage_Y,

        /// <summary>
        /// Mains sync mode.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Mains sync mode",
            ValueType = typeof(MainsSyncMode))]
        MainsSyncMode,

        /// <summary>
        /// Maximum dac limit (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Maximum DAC limit (X)",
            ValueType = typeof(uint))]
        MaximumDacLimit_X,

        /// <summary>
        /// Maximum dac limit (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Maximum DAC limit (Y)",
            ValueType = typeof(uint))]
        MaximumDacLimit_Y,

        /// <summary>
        /// Minimum dac limit (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Minimum DAC limit (X)",
            ValueType = typeof(uint))]
        MinimumDacLimit_X,

        /// <summary>
        /// Minimum dac limit (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Minimum DAC limit (Y)",
            ValueType = typeof(uint))]
        MinimumDacLimit_Y,

        /// <summary>
        /// Offset change location - applies offset after returning to zero, or just after scanning next point.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Offset change location",
            ValueType = typeof(OffsetChangeLocation))]
        OffsetChangeLocation,

        /// <summary>
        /// Offset voltage (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Offset voltage (X)",
            Units = "Volts",
            ValueType = typeof(double))]
        OffsetVoltage_X,

        /// <summary>
        /// Offset voltage (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Offset voltage (Y)",
            Units = "Volts",
            ValueType = typeof(double))]
        OffsetVoltage_Y,

        /// <summary>
        /// Pixel sync moving signal.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Pixel sync moving signal",
            ValueType = typeof(bool))]
        PixelSyncMovingSignal,

        /// <summary>
        /// Reference voltages enable - -ve reference = half max DAC.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Reference voltages enable",
            ValueType = typeof(bool))]
        ReferenceVoltageEnable,

        /// <summary>
        /// Number of pixels to wait for scan amplifiers to settle after a flyback.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Run up pixels",
            Units = "Pixels",
            ValueType = typeof(uint))]
        RunUpPixels,

        /// <summary>
        /// Scan area default Dac offset (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area default dac offset (X)",
            ValueType = typeof(uint))]
        ScanAreaDefaultDacOffset_X,

        /// <summary>
        /// Scan area default Dac offset (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area default dac offset (Y)",
            ValueType = typeof(uint))]
        ScanAreaDefaultDacOffset_Y,

        /// <summary>
        /// Scan area drift Dac offset (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area drift dac offset (X)",
            ValueType = typeof(int))]
        ScanAreaDriftDacOffset_X,

        /// <summary>
        /// Scan area drift Dac offset (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area drift dac offset (Y)",
            ValueType = typeof(int))]
        ScanAreaDriftDacOffset_Y,

        /// <summary>
        /// The scan area fractions.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area fractions",
            ValueType = typeof(ScanAreaFractions))]
        ScanAreaFractions,

        /// <summary>
        /// The scan area voltages.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan area voltages",
            Units = "V",
            ValueType = typeof(ScanVoltageLimits))]
        ScanAreaVoltages,

        /// <summary>
        /// Scan configuration.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan configuration",
            ValueType = typeof(ScanConfiguration))]
        ScanConfiguration,

        /// <summary>
        /// Scan Dacs enable.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan DACs enable",
            ValueType = typeof(bool))]
        ScanDacsEnable,

        /// <summary>
        /// Scan Dac width (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan DAC width (X)",
            Units = "Bits",
            ValueType = typeof(uint))]
        ScanDacWidth_X,

        /// <summary>
        /// Scan Dac width (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan DAC width (Y)",
            Units = "Bits",
            ValueType = typeof(uint))]
        ScanDacWidth_Y,

        /// <summary>
        /// Scan direction (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan direction (X)",
            ValueType = typeof(ScanDirection))]
        ScanDirection_X,

        /// <summary>
        /// Scan direction (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan direction (Y)",
            ValueType = typeof(ScanDirection))]
        ScanDirection_Y,

        /// <summary>
        /// Scan disabled.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan disable",
            ValueType = typeof(bool))]
        ScanDisable,

        /// <summary>
        /// Scan lag configuration.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan lag configuration",
            ValueType = typeof(ScanLagConfiguration))]
        ScanLagConfiguration,

        /// <summary>
        /// Scan voltage limits.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Scan voltage limits",
            Units = "V",
            ValueType = typeof(ScanVoltageLimits))]
        ScanVoltageLimits,

        /// <summary>
        /// Spot mode.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Spot mode",
            ValueType = typeof(bool))]
        SpotMode,

        /// <summary>
        /// Start scan.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Start scan")]
        StartScan,

        /// <summary>
        /// Step size (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Step size (X)",
            Units = "Dac steps",
            ValueType = typeof(double))]
        StepSize_X,

        /// <summary>
        /// Step size (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Step size (Y)",
            Units = "Dac steps",
            ValueType = typeof(double))]
        StepSize_Y,

        /// <summary>
        /// Step size encoding (X).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Step size encoding (X)",
            ValueType = typeof(StepSizeEncoding))]
        StepSizeEncoding_X,

        /// <summary>
        /// Step size encoding (Y).
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Step size encoding (Y)",
            ValueType = typeof(StepSizeEncoding))]
        StepSizeEncoding_Y,

        /// <summary>
        /// Abort scan.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Abort scan")]
        AbortScan,

        /// <summary>
        /// Synchronization mode.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Synchronization mode",
            ValueType = typeof(SynchronizationMode))]
        SynchronizationMode,

        /// <summary>
        /// Synchronization target.
        /// </summary>
        [EnumMember]
        [Property(
            DisplayString = "Synchronization target",
            ValueType = typeof(Acquisition.SynchronizationTarget))]
        SynchronizationTarget
    }
}
