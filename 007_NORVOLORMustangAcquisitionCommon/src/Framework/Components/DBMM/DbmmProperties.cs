/*
 * Defines the property identifiers for a buffer-management component and the enum for its current
 * state. Each DbmmPropertyId member except Unknown carries a Property attribute with a display
 * string, a unit and a value type where applicable. Buffer sizes, offsets and thresholds are
 * UInt32 byte values, while running totals use ulong. DbmmState is the value type of the
 * CurrentState entry. Both enums serialize by name through EnumMember and StringEnumConverter.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.DBMM
{
    /// <summary>
    /// Unknown = 0 is the default; the other members are numbered implicitly in declaration order,
    /// so inserting a member in the middle changes the numbers of every member after it.
    /// </summary>
    [DataContract(Name = "DbmmPropertyId", Namespace = "http://analysis.example/saturn/common/dbmm")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DbmmPropertyId
    {
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// Physical and virtual addresses are stored as UInt32, so each holds at most a 32-bit
        /// value.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Buffer head address (physical)", ValueType = typeof(UInt32))]
        BufferHeadAddress_Physical,
        /// <summary>
        /// Head and tail are expressed as byte offsets, not addresses; the start addresses are
        /// separate entries.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Buffer head offset", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferHeadOffsetBytes,
        [EnumMember]
        [Property(DisplayString = "Buffer length", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferLengthBytes,
        [EnumMember]
        [Property(DisplayString = "Buffer low threshold", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferLowThresholdBytes,
        [EnumMember]
        [Property(DisplayString = "Buffer notification threshold", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferNotificationThresholdBytes,
        [EnumMember]
        [Property(DisplayString = "Buffer start address (physical)", ValueType = typeof(UInt32))]
        BufferStartAddress_Physical,
        [EnumMember]
        [Property(DisplayString = "Buffer start address (virtual)", ValueType = typeof(UInt32))]
        BufferStartAddress_Virtual,
        [EnumMember]
        [Property(DisplayString = "Buffer tail offset", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferTailOffsetBytes,
        [EnumMember]
        [Property(DisplayString = "Buffer unreleased data", Units = "Bytes", ValueType = typeof(UInt32))]
        BufferUnreleasedDataBytes,
        [EnumMember]
        [Property(DisplayString = "Bytes available for processing", Units = "Bytes", ValueType = typeof(UInt32))]
        BytesAvailableForProcessing,
        [EnumMember]
        [Property(DisplayString = "Bytes processed but not released", Units = "Bytes", ValueType = typeof(UInt32))]
        BytesProcessedButNotReleased,
        [EnumMember]
        [Property(DisplayString = "Current state", ValueType = typeof(DbmmState))]
        CurrentState,
        [EnumMember]
        [Property(DisplayString = "Data port number", ValueType = typeof(Int32))]
        DataPortNumber,
        /// <summary>
        /// Neither this entry nor the two Generate… entries declares a ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,
        [EnumMember]
        [Property(DisplayString = "Dump register writes", ValueType = typeof(Boolean))]
        DumpRegisterWrites,
        [EnumMember]
        [Property(DisplayString = "Dump transfer information", ValueType = typeof(Boolean))]
        DumpTransferInformation,
        [EnumMember]
        [Property(DisplayString = "Generate buffer low threshold crossed event command")]
        GenerateBufferLowThresholdCrossedEvent,
        [EnumMember]
        [Property(DisplayString = "Generate data notify threshold crossed event command")]
        GenerateDataNotifyThresholdCrossedEvent,
        [EnumMember]
        [Property(DisplayString = "Lock bytes for testing", ValueType = typeof(Boolean))]
        LockBytesForTesting,
        /// <summary>
        /// This entry and the two Total… entries are ulong, unlike the UInt32 buffer sizes, so
        /// their counts can go past 4 GiB.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Locked bytes for testing", Units = "Bytes", ValueType = typeof(ulong))]
        LockedBytesForTesting,
        [EnumMember]
        [Property(DisplayString = "Test mode enable", ValueType = typeof(Boolean))]
        TestModeEnable,
        [EnumMember]
        [Property(DisplayString = "Total bytes released", Units = "Bytes", ValueType = typeof(ulong))]
        TotalBytesReleased,
        [EnumMember]
        [Property(DisplayString = "Total bytes sent", Units = "Bytes", ValueType = typeof(ulong))]
        TotalBytesSent
    }

    /// <summary>
    /// Idle is pinned to 0, so an unset DbmmState reads as Idle; the other members follow in
    /// declaration order.
    /// </summary>
    [DataContract(Name = "DbmmState", Namespace = "http://analysis.example/saturn/common/dbmm")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DbmmState
    {
        [EnumMember]
        Idle = 0,
        [EnumMember]
        Starting,
        [EnumMember]
        Running,
        [EnumMember]
        Running_CompletePending,
        [EnumMember]
        Completed,
        [EnumMember]
        Aborted
    }
}
