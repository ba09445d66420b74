using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd.Simulator
{
    /// <summary>
    /// A unique incremental identifier for each property known by the simulator
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ebsd/simulator")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EbsdCameraSimulatorPropertyId
    {
        /// <summary />
        [EnumMember]
        Unknown,

        /// <summary>
        /// Dump all registers (OMAP_SRV_REG_DumpRegs)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,

        /// <summary>
        /// Error injection mode (OMAP_SRV_INJECT_MODE)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Error injection mode", ValueType = typeof(ErrorInjectionMode))]
        ErrorInjectionMode,

        /// <summary>
        /// Error position (OMAP_SRV_INJECT_TIME)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Error position", ValueType = typeof(ushort))]
        ErrorPosition,

        /// <summary>
        /// Exposure time of the CMOS sensor (OMAP_SRV_CM_SSP_ET)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Exposure time", ValueType = typeof(uint))]
        ExposureTime,

        /// <summary>
        /// Frame complete (OMAP_SRV_STAT_FRAME_COMPLETE)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame complete", ValueType = typeof(bool))]
        FrameComplete,

        /// <summary>
        /// Frame complete count (OMAP_SRV_STAT_FRAME_COMPLETE_CNT)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame complete count", ValueType = typeof(uint))]
        FrameCompleteCount,

        /// <summary>
        /// Frame complete error (OMAP_SRV_STAT_FRAME_COMPLETE_ERR)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame complete error", ValueType = typeof(bool))]
        FrameCompleteError,

        /// <summary>
        /// Camera frame rate (OMAP_SRV_CM_FRVAL)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame rate", ValueType = typeof(uint))]
        FrameRate,

        /// <summary>
        /// Frame ready (OMAP_SRV_STAT_FRAME_READY)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame ready", ValueType = typeof(bool))]
        FrameReady,

        /// <summary>
        /// External state of the Frame Trigger (OMAP_SRV_CM_FRTSE)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame trigger (external) state", ValueType = typeof(bool))]
        FrameTrigger_External,

        /// <summary>
        /// Internal state of the Frame Trigger (OMAP_SRV_CM_FRTSI)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame trigger (internal) state", ValueType = typeof(bool))]
        FrameTrigger_Internal,

        /// <summary>
        /// Frame Trigger ready (OMAP_SRV_STAT_FRAME_TRIGGER_READY)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Frame trigger ready", ValueType = typeof(bool))]
        FrameTriggerReady,

        /// <summary>
        /// Loopback mode (OMAP_SRV_CM_LB)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Loopback mode enable", ValueType = typeof(LoopbackMode))]
        LoopbackMode,

        /// <summary>
        /// Manual handshake enable (OMAP_SRV_CM_SAHKE)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Manual handshake enable", ValueType = typeof(bool))]
        ManualHandshakeEnable,

        /// <summary>
        /// Reset the simulator (OMAP_SRV_ARM_RESET)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Reset")]
        Reset,

        /// <summary>
        /// Trigger counter (OMAP_SRV_CNT_TRIG)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Trigger count", ValueType = typeof(uint))]
        TriggerCount,

        /// <summary>
        /// Trigger ready error (OMAP_SRV_TRIG_READY_ERR)
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Trigger ready error", ValueType = typeof(bool))]
        TriggerReadyError,
    }

    /// <summary>
    /// The type of error to inject in the next frame
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ebsd/simulator")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ErrorInjectionMode
    {
        /// <summary />
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown,

        /// <summary>
        /// Fail to generate "frame complete" signal (OMAP_SRV_INJECT_IGNORE_FC_ERROR)
        /// </summary>
        [EnumMember]
        FailToGenerateFrameCompleteSignal,

        /// <summary>
        /// Fail to generate "trigger ready" signal (OMAP_SRV_INJECT_IGNORE_TR_ERROR)
        /// </summary>
        [EnumMember]
        FailToGenerateTriggerReadySignal,

        /// <summary>
        /// No error injection (OMAP_SRV_INJECT_NOERROR)
        /// </summary>
        [EnumMember]
        None,
    }

    /// <summary>
    /// The mode under which the simulator is expected to operate
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ebsd/simulator")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LoopbackMode
    {
        /// <summary />
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown,

        /// <summary>
        /// Operates in external loopback mode (OMAP_SRV_CM_LB_EXTERNAL)
        /// </summary>
        [EnumMember]
        External,

        /// <summary>
        /// Operates in internal loopback mode (OMAP_SRV_CM_LB_INTERNAL)
        /// </summary>
        [EnumMember]
        Internal,

        /// <summary>
        /// Doesn't operate in internal/external loopback mode (OMAP_SRV_CM_LB_NONE)
        /// </summary>
        [EnumMember]
        None,
    }
}
