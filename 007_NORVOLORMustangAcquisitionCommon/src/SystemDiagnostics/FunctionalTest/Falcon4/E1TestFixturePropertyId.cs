/*
 * Defines the identifiers for E1 test fixture properties, each tagged with a Property attribute
 * giving a display string, the expected value type and, for measured numbers, units. JSON output
 * goes through StringEnumConverter, and DataContract serialization uses each EnumMember's own name
 * because none sets a Value. Renaming a member therefore changes the serialized form, but
 * reordering does not. Integer values still follow declaration order from Unknown at zero, so
 * inserting a member shifts every later number seen by code that casts or stores them.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.FunctionalTest.Falcon4
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;

    /// <summary>
    /// The 'E1 test fixture' property identifiers.
    /// </summary>
    [DataContract(Name = "E1TestFixturePropertyId", Namespace = "http://schemas.example/saturn/common/functionaltest")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum E1TestFixturePropertyId
    {
        /// <summary>
        /// As zero, this is what an unset field or default(E1TestFixturePropertyId) holds. It is
        /// the only member with no Property attribute, so code that reads the attribute must allow
        /// for it being absent here.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        #region Controls

        /// <summary>
        /// The Controls region also holds firmware, hardware, LED, relay and reset members, not
        /// only the Control_ names. Regions are source grouping only and do not affect values.
        /// Control_Fan is 1, and numbering runs without gaps to ResetFixture at 38.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Control (Fan)", ValueType = typeof(IoState))]
        Control_Fan,

        [EnumMember]
        [Property(DisplayString = "Control (Frame complete)", ValueType = typeof(IoState))]
        Control_FrameComplete,

        [EnumMember]
        [Property(DisplayString = "Control (Frame trigger ready)", ValueType = typeof(IoState))]
        Control_FrameTriggerReady,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd gain A)", ValueType = typeof(IoState))]
        Control_FsdGain_A,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd gain B)", ValueType = typeof(IoState))]
        Control_FsdGain_B,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd gain C)", ValueType = typeof(IoState))]
        Control_FsdGain_C,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd gain inhibit)", ValueType = typeof(IoState))]
        Control_FsdGain_Inhibit,

        /// <summary>
        /// One of two Control_ members typed double rather than IoState. It is in volts, while
        /// Control_FsdStimulationFrequency below is in hertz, so consumers must check ValueType
        /// instead of assuming an on/off state.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Control (Fsd offset reference)", ValueType = typeof(double), Units = "Volts")]
        Control_FsdOffsetReference,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd signal N invert 1)", ValueType = typeof(IoState))]
        Control_FsdSignalNInvert_1,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd signal N invert 2)", ValueType = typeof(IoState))]
        Control_FsdSignalNInvert_2,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd signal N invert 3)", ValueType = typeof(IoState))]
        Control_FsdSignalNInvert_3,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd signal N invert 4)", ValueType = typeof(IoState))]
        Control_FsdSignalNInvert_4,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd signal N invert 5)", ValueType = typeof(IoState))]
        Control_FsdSignalNInvert_5,

        [EnumMember]
        [Property(DisplayString = "Control (Fsd stimulation frequency)", ValueType = typeof(double), Units = "Hz")]
        Control_FsdStimulationFrequency,

        [EnumMember]
        [Property(DisplayString = "Control (Interlock sense 1)", ValueType = typeof(IoState))]
        Control_InterlockSense_1,

        [EnumMember]
        [Property(DisplayString = "Control (Interlock sense 2)", ValueType = typeof(IoState))]
        Control_InterlockSense_2,

        [EnumMember]
        [Property(DisplayString = "Control (Load 1)", ValueType = typeof(IoState))]
        Control_Load_1,

        [EnumMember]
        [Property(DisplayString = "Control (Load 2)", ValueType = typeof(IoState))]
        Control_Load_2,

        [EnumMember]
        [Property(DisplayString = "Control (Load 3)", ValueType = typeof(IoState))]
        Control_Load_3,

        /// <summary>
        /// FirmwareVersion (ushort) and HardwareRevision (byte) are integer-typed, so their
        /// declared widths bound the values to 0–65535 and 0–255.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Firmware version", ValueType = typeof(ushort))]
        FirmwareVersion,

        [EnumMember]
        [Property(DisplayString = "Hardware revision", ValueType = typeof(byte))]
        HardwareRevision,

        [EnumMember]
        [Property(DisplayString = "Led (Fault)", ValueType = typeof(IoState))]
        Led_Fault,

        [EnumMember]
        [Property(DisplayString = "Led (Standby)", ValueType = typeof(IoState))]
        Led_Standby,

        [EnumMember]
        [Property(DisplayString = "Relay (CAN loopback)", ValueType = typeof(IoState))]
        Relay_CanLoopback,

        [EnumMember]
        [Property(DisplayString = "Relay (CAS loopback 1)", ValueType = typeof(IoState))]
        Relay_CasLoopback_1,

        [EnumMember]
        [Property(DisplayString = "Relay (CAS loopback 2)", ValueType = typeof(IoState))]
        Relay_CasLoopback_2,

        [EnumMember]
        [Property(DisplayString = "Relay (Fsd signal inhibit 1)", ValueType = typeof(IoState))]
        Relay_FsdSignalInhibit_1,

        [EnumMember]
        [Property(DisplayString = "Relay (Fsd signal inhibit 2)", ValueType = typeof(IoState))]
        Relay_FsdSignalInhibit_2,

        [EnumMember]
        [Property(DisplayString = "Relay (Fsd signal inhibit 3)", ValueType = typeof(IoState))]
        Relay_FsdSignalInhibit_3,

        [EnumMember]
        [Property(DisplayString = "Relay (Fsd signal inhibit 4)", ValueType = typeof(IoState))]
        Relay_FsdSignalInhibit_4,

        [EnumMember]
        [Property(DisplayString = "Relay (Fsd signal inhibit 5)", ValueType = typeof(IoState))]
        Relay_FsdSignalInhibit_5,

        /// <summary>
        /// The three ground relays use display strings naming the signal (AGND, DETGND,
        /// +24VISO_RET) instead of echoing the member name, so a lookup by display text must match
        /// these exact strings.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Relay (AGND)", ValueType = typeof(IoState))]
        Relay_Ground_Analog,

        [EnumMember]
        [Property(DisplayString = "Relay (DETGND)", ValueType = typeof(IoState))]
        Relay_Ground_Detector,

        [EnumMember]
        [Property(DisplayString = "Relay (+24VISO_RET)", ValueType = typeof(IoState))]
        Relay_Ground_P24VIso,

        [EnumMember]
        [Property(DisplayString = "Relay (Load 1)", ValueType = typeof(IoState))]
        Relay_Load_1,

        [EnumMember]
        [Property(DisplayString = "Relay (Load 2)", ValueType = typeof(IoState))]
        Relay_Load_2,

        [EnumMember]
        [Property(DisplayString = "Relay (Load 3)", ValueType = typeof(IoState))]
        Relay_Load_3,

        /// <summary>
        /// ResetFixture sets a display string but neither ValueType nor Units, unlike every other
        /// attributed member. Code that needs a value type must handle its absence here.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Reset fixture")]
        ResetFixture,

        #endregion // Controls

        #region Senses

        /// <summary>
        /// Senses run from Sense_DetectorBoot at 39 to Sense_Uut_P24V_RET at 60. Appending after
        /// the last member is the only change that leaves every existing integer value in place.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sense (Detector boot)", ValueType = typeof(IoState))]
        Sense_DetectorBoot,

        [EnumMember]
        [Property(DisplayString = "Sense (Detector reset)", ValueType = typeof(IoState))]
        Sense_DetectorReset,

        /// <summary>
        /// Temperatures are doubles in °C. The degree sign is non-ASCII, so anything storing or
        /// showing Units must keep the text encoding intact.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sense (Fixture board temperature)", ValueType = typeof(double), Units = "°C")]
        Sense_Fixture_BoardTemperature,

        [EnumMember]
        [Property(DisplayString = "Sense (Fixture +3.3V)", ValueType = typeof(double), Units = "Volts")]
        Sense_Fixture_P3V3,

        [EnumMember]
        [Property(DisplayString = "Sense (Fixture +5V)", ValueType = typeof(double), Units = "Volts")]
        Sense_Fixture_P5V,

        [EnumMember]
        [Property(DisplayString = "Sense (Fixture remote temperature)", ValueType = typeof(double), Units = "°C")]
        Sense_Fixture_RemoteTemperature,

        [EnumMember]
        [Property(DisplayString = "Sense (Frame trigger)", ValueType = typeof(IoState))]
        Sense_FrameTrigger,

        [EnumMember]
        [Property(DisplayString = "Sense (Ground relay diagnostic)", ValueType = typeof(IoState))]
        Sense_GroundRelayDiagnostic,

        [EnumMember]
        [Property(DisplayString = "Sense (Handset boot)", ValueType = typeof(IoState))]
        Sense_HandsetBoot,

        [EnumMember]
        [Property(DisplayString = "Sense (Handset reset)", ValueType = typeof(IoState))]
        Sense_HandsetReset,

        [EnumMember]
        [Property(DisplayString = "Sense (Interlock drive 1)", ValueType = typeof(IoState))]
        Sense_InterlockDrive_1,

        [EnumMember]
        [Property(DisplayString = "Sense (Interlock drive 2)", ValueType = typeof(IoState))]
        Sense_InterlockDrive_2,

        [EnumMember]
        [Property(DisplayString = "Sense (Interlock +5V)", ValueType = typeof(double), Units = "Volts")]
        Sense_Interlock_P5V,

        [EnumMember]
        [Property(DisplayString = "Sense (Interlock relay closed)", ValueType = typeof(IoState))]
        Sense_InterlockRelay_Closed,

        [EnumMember]
        [Property(DisplayString = "Sense (Interlock relay open)", ValueType = typeof(IoState))]
        Sense_InterlockRelay_Open,

        [EnumMember]
        [Property(DisplayString = "Sense (Load relay diagnostic)", ValueType = typeof(IoState))]
        Sense_LoadRelayDiagnostic,

        /// <summary>
        /// Sense_Load_1 to 3 are double voltage readings, while Control_Load and Relay_Load with
        /// the same index are IoState. One load number therefore maps to three identifiers of
        /// different types.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sense (Load 1)", ValueType = typeof(double), Units = "Volts")]
        Sense_Load_1,

        [EnumMember]
        [Property(DisplayString = "Sense (Load 2)", ValueType = typeof(double), Units = "Volts")]
        Sense_Load_2,

        [EnumMember]
        [Property(DisplayString = "Sense (Load 3)", ValueType = typeof(double), Units = "Volts")]
        Sense_Load_3,

        /// <summary>
        /// The Uut senses read voltages on the ground and return lines named in their display
        /// strings. Their mixed-case member names are serialized exactly as declared.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sense (Uut AGND)", ValueType = typeof(double), Units = "Volts")]
        Sense_Uut_AGND,

        [EnumMember]
        [Property(DisplayString = "Sense (Uut +24VISO_RET)", ValueType = typeof(double), Units = "Volts")]
        Sense_Uut_P24VISO_RET,

        [EnumMember]
        [Property(DisplayString = "Sense (Uut +24V_RET)", ValueType = typeof(double), Units = "Volts")]
        Sense_Uut_P24V_RET,
        #endregion // Senses
    }
}
