/*
 * Defines the property identifiers for one framework component, and the enums that some of those
 * properties use as value types. Each CcdmPropertyId member except Unknown carries a Property
 * attribute with a display string and, in most cases, the CLR type of its value. Some members also
 * carry units or a format string. EdCrossTriggerType, ExpansionPortModes and MultiModuleMode are
 * named as value types in those attributes. Every enum carries DataContract/EnumMember for data
 * contract serialization and StringEnumConverter, so Json.NET writes members by name rather than
 * by number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    /// <summary>
    /// Unknown is pinned to 0, the default of an unset enum field; the other members are numbered
    /// implicitly in declaration order. Inserting a member mid-list therefore shifts the numeric
    /// value of every member after it. Serialized forms use names, so renaming a member changes
    /// what gets written and read.
    /// </summary>
    [DataContract(Name = "CcdmPropertyId", Namespace = "http://analysis.example/saturn/common/ccdm")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CcdmPropertyId
    {
        /// <summary>
        /// Unknown has no Property attribute, so it supplies no display string or value type.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        [Property(DisplayString = "Bake ready", ValueType = typeof(Boolean))]
        BakeReady,
        [EnumMember]
        [Property(DisplayString = "Beam blank diagnostic output", ValueType = typeof(Boolean))]
        BeamBlankDiagnosticOutput,
        [EnumMember]
        [Property(DisplayString = "Diagnostic mode enable", ValueType = typeof(Boolean))]
        CasDiagnosticModeEnable,
        /// <summary>
        /// The value is a collection of CasDiagnosticState entries, not a single value; CasStatus
        /// below follows the same pattern.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Cas diagnostic state", ValueType = typeof(Collection<CasDiagnosticState>))]
        CasDiagnosticState,
        [EnumMember]
        [Property(DisplayString = "Cas power enable", ValueType = typeof(Boolean))]
        CasPowerEnable,
        /// <summary>
        /// These two entries cover port pairs 1 and 3, and 2 and 4, separately from the plain
        /// CasPowerEnable entry above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Cas power enable (ports 1 and 3)", ValueType = typeof(Boolean))]
        CasPowerEnable_Ports_1_3,
        [EnumMember]
        [Property(DisplayString = "Cas power enable (ports 2 and 4)", ValueType = typeof(Boolean))]
        CasPowerEnable_Ports_2_4,
        [EnumMember]
        [Property(DisplayString = "Cas status", ValueType = typeof(Collection<CasStatus>))]
        CasStatus,
        /// <summary>
        /// FormatString "F3" is the standard .NET fixed-point format with three decimals. For
        /// example, a Double of 12.5 is shown as 12.500, followed by the µs unit.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Cas traffic generator delay", Units = "µs", FormatString = "F3", ValueType = typeof(Double))]
        CasTrafficGeneratorDelay_us,
        [EnumMember]
        [Property(DisplayString = "Crt blank diagnostic output", ValueType = typeof(Boolean))]
        CrtBlankDiagnosticOutput,
        [EnumMember]
        [Property(DisplayString = "Diagnostic output enable", ValueType = typeof(Boolean))]
        DiagnosticOutputEnable,
        /// <summary>
        /// No ValueType is given here, unlike the Boolean-valued DumpRegisterWrites that follows.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,
        [EnumMember]
        [Property(DisplayString = "Dump register writes", ValueType = typeof(Boolean))]
        DumpRegisterWrites,
        /// <summary>
        /// Source and destination are plain UInt32 values; the kind of cross trigger is set
        /// separately through EdCrossTriggerType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Ed cross trigger destination", ValueType = typeof(UInt32))]
        EdCrossTriggerDestination,
        [EnumMember]
        [Property(DisplayString = "Ed cross trigger enable", ValueType = typeof(Boolean))]
        EdCrossTriggerEnable,
        [EnumMember]
        [Property(DisplayString = "Ed cross trigger source", ValueType = typeof(UInt32))]
        EdCrossTriggerSource,
        [EnumMember]
        [Property(DisplayString = "Ed cross trigger type", ValueType = typeof(EdCrossTriggerType))]
        EdCrossTriggerType,
        /// <summary>
        /// This entry's value is a Boolean array, as are ExpansionInputs and ExpansionOutputs.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Ed restore diagnostic outputs", ValueType = typeof(Boolean[]))]
        EdRestoreDiagnosticOutputs,
        [EnumMember]
        [Property(DisplayString = "Expansion inputs", ValueType = typeof(Boolean[]))]
        ExpansionInputs,
        [EnumMember]
        [Property(DisplayString = "Expansion outputs", ValueType = typeof(Boolean[]))]
        ExpansionOutputs,
        /// <summary>
        /// The value is the flags enum ExpansionPortModes, so one property value can hold several
        /// modes at once.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Expansion port modes", ValueType = typeof(ExpansionPortModes))]
        ExpansionPortModes,
        [EnumMember]
        [Property(DisplayString = "External pixel count", ValueType = typeof(UInt32))]
        ExternalPixelCount,
        [EnumMember]
        [Property(DisplayString = "External status", ValueType = typeof(UInt32))]
        ExternalStatus,
        [EnumMember]
        [Property(DisplayString = "Field synchronization status", ValueType = typeof(UInt32))]
        FieldSynchronizationStatus,
        /// <summary>
        /// Like DumpAllRegisters, this entry has no ValueType; its display string names it a
        /// command.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Fire diagnostic interrupt command")]
        FireDiagnosticInterrupt,
        [EnumMember]
        [Property(DisplayString = "Frame trigger diagnostic output", ValueType = typeof(Boolean))]
        FrameTriggerDiagnosticOutput,
        /// <summary>
        /// This entry is typed as IEnumerable&lt;FunctionalModulePowerState&gt;, whereas the CAS
        /// entries use Collection&lt;T&gt;.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Functional module power state", ValueType = typeof(IEnumerable<FunctionalModulePowerState>))]
        FunctionalModulePowerState,
        [EnumMember]
        [Property(DisplayString = "Generate cas traffic", ValueType = typeof(Boolean))]
        GenerateCasTraffic,
        [EnumMember]
        [Property(DisplayString = "Internal status", ValueType = typeof(UInt32))]
        InternalStatus,
        [EnumMember]
        [Property(DisplayString = "Legacy mode enable", ValueType = typeof(Boolean))]
        LegacyModeEnable,
        [EnumMember]
        [Property(DisplayString = "Low mag interlock cable connected", ValueType = typeof(Boolean))]
        LowMagInterlockCableConnected,
        [EnumMember]
        [Property(DisplayString = "Low mag interlock enable", ValueType = typeof(Boolean))]
        LowMagInterlockEnable,
        [EnumMember]
        [Property(DisplayString = "Low mag interlock status", ValueType = typeof(Boolean))]
        LowMagInterlockStatus,
        [EnumMember]
        [Property(DisplayString = "Multi-module mode", ValueType = typeof(MultiModuleMode))]
        MultiModuleMode,
        /// <summary>
        /// The counts in this entry and the next two are Byte, so each is limited to 0–255.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Number of cas ports", ValueType = typeof(Byte))]
        NumberOfCasPorts,
        [EnumMember]
        [Property(DisplayString = "Number of expansion inputs", ValueType = typeof(Byte))]
        NumberOfExpansionInputs,
        [EnumMember]
        [Property(DisplayString = "Number of expansion outputs", ValueType = typeof(Byte))]
        NumberOfExpansionOutputs,
        [EnumMember]
        [Property(DisplayString = "Oem synchronization mode", ValueType = typeof(OemSynchronizationMode))]
        OemSynchronizationMode,
        [EnumMember]
        [Property(DisplayString = "Software synchronixation field active", ValueType = typeof(Boolean))]
        SoftwareSynchronizarionFieldActive,
        [EnumMember]
        [Property(DisplayString = "Software synchronixation pixel acquiring", ValueType = typeof(Boolean))]
        SoftwareSynchronizarionPixelAcquiring,
        [EnumMember]
        [Property(DisplayString = "Software synchronixation pixel moving", ValueType = typeof(Boolean))]
        SoftwareSynchronizarionPixelMoving,
        [EnumMember]
        [Property(DisplayString = "Synchronization target", ValueType = typeof(SynchronizationTarget))]
        SynchronizationTarget
    }

    /// <summary>
    /// Value type of the EdCrossTriggerType property; Unknown = 0 is the default, and Event and
    /// Restore follow as 1 and 2.
    /// </summary>
    [DataContract(Name = "EdCrossTriggerType", Namespace = "http://analysis.example/saturn/common/ccdm")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum EdCrossTriggerType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Event,
        [EnumMember]
        Restore
    }

    /// <summary>
    /// Members are distinct bits, so they combine. For example, LowMagInterlock | BakeInterlock is
    /// 0x03, which StringEnumConverter writes as "LowMagInterlock, BakeInterlock". None (0) means
    /// no bit is set.
    /// </summary>
    [DataContract(Name = "ExpansionPortModes", Namespace = "http://analysis.example/saturn/common/ccdm")]
    [JsonConverter(typeof (StringEnumConverter))]
    [Flags]
    public enum ExpansionPortModes
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        LowMagInterlock = 0x01,
        [EnumMember]
        BakeInterlock = 0x02
    }

    /// <summary>
    /// Value type of the MultiModuleMode property. Unknown = 0 is the default, and the remaining
    /// members follow implicitly in declaration order.
    /// </summary>
    [DataContract(Name = "MultiModuleMode", Namespace = "http://analysis.example/saturn/common/ccdm")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum MultiModuleMode
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Disabled,
        [EnumMember]
        Master_SingleBeam,
        [EnumMember]
        Slave_SingleBeam,
        [EnumMember]
        Master_DualBeam,
        [EnumMember]
        Slave_DualBeam
    }
}
