/*
 * Identifies the EBSD controller properties for the property bag, and each member's
 * PropertyAttribute gives its display text, optional units and value type. Members are numbered
 * implicitly and, after Unknown, kept in alphabetical order, so inserting one renumbers every
 * member after it. JSON and data-contract output use names instead of numbers.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    using System.Runtime.Serialization;

    using PropertyBag;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/ebsd" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    // The (DisplayString, FormatString, Units) bag of properties are ignored if the enum member doesn't have a PropertyAttribute.
    // This makes doing fine-grained development easier.
    public enum EbsdControllerPropertyId
    {
        /// <summary>
        /// Lets us catch default non-initialised properties.
        /// </summary>
        [EnumMember]
        Unknown=0,

        /// <summary>
        /// Holds an EbsdAcquisitionMode, whose Unknown member is 0 and carries
        /// CapabilityIgnoreEnum.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Acquisition mode", ValueType = typeof( EbsdAcquisitionMode ) )]
        AcquisitionMode,

        /// <summary>
        /// The three buffer counts are ushort, so each lies in the range 0 to 65535.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Buffers available", ValueType = typeof( ushort ) )]
        BuffersAvailable,

        [EnumMember]
        [Property( DisplayString = "Buffers start", ValueType = typeof( ushort ) )]
        BuffersStart,

        [EnumMember]
        [Property( DisplayString = "Buffers threshold", ValueType = typeof( ushort ) )]
        BuffersThreshold,

        // Original to Saturn

        [EnumMember]
        [Property( DisplayString = "Detector boot loader signal", ValueType = typeof( bool ) )]
        DetectorBootLoaderSignal,

        [EnumMember]
        [Property( DisplayString = "Detector reset signal", ValueType = typeof( bool ) )]
        DetectorResetSignal,

        /// <summary>
        /// Like Start, this member has a Property attribute with a display string but no ValueType,
        /// unlike the value-carrying members around it.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Dump all registers" )]
        DumpAllRegisters,

        [EnumMember]
        [Property( DisplayString = "Dump register writes", ValueType = typeof( bool ) )]
        DumpRegisterWrites,

        [EnumMember]
        [Property( DisplayString = "Frame complete", ValueType = typeof( bool ) )]
        FrameComplete,

        /// <summary>
        /// A ushort count of microseconds tops out at 65535 µs, about 65.5 ms. The frame ready
        /// timeout and the frame start delay share this limit.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Frame complete timeout", Units = "µs", ValueType= typeof(ushort) )]
        FrameCompleteTimeout_us,

        [EnumMember]
        [Property( DisplayString = "Frame complete timeout error", ValueType = typeof( bool ) )]
        FrameCompleteTimeoutError,

        /// <summary>
        /// Stored as ushort, so the value is at most 65535 frames per pixel.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Frames per pixel", ValueType = typeof( ushort ) )]
        FramesPerPixel,

        [EnumMember]
        [Property( DisplayString = "Frame ready timeout", Units = "µs", ValueType = typeof( ushort ) )]
        FrameReadyTimeout_us,

        [EnumMember]
        [Property( DisplayString = "Frame ready timeout error", ValueType = typeof( bool ) )]
        FrameReadyTimeoutError,

        /// <summary>
        /// Frame start delay from point arriving until frame starts
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Frame start delay", Units = "µs", ValueType = typeof( ushort ) )]
        FrameStartDelay_us,

        [EnumMember]
        [Property( DisplayString = "Frame trigger", ValueType = typeof( bool ) )]
        FrameTrigger,

        [EnumMember]
        [Property( DisplayString = "Frame trigger ready", ValueType = typeof( bool ) )]
        FrameTriggerReady,

        [EnumMember]
        [Property( DisplayString = "Handset boot loader signal", ValueType = typeof( bool ) )]
        HandsetBootLoaderSignal,

        [EnumMember]
        [Property( DisplayString = "Handset reset signal", ValueType = typeof( bool ) )]
        HandsetResetSignal,

        /// <summary>
        /// The value type is EbsdPixelAcquisitionState, a different enum from EbsdAcquisitionState.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Pixel acquisition state", ValueType = typeof( EbsdPixelAcquisitionState ) )]
        PixelAcquisitionState,

        /// <summary>
        /// Numbered 21 by position, so its code moves if a member is inserted before it.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Start" )]
        Start,

        /// <summary>
        /// Last member, numbered 22. The trailing comma lets a new member be appended without
        /// touching this line.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Timeout disable", ValueType = typeof( bool ) )]
        TimeoutDisable,
    }
}
