/*
 * Names the states a per-pixel EBSD acquisition can report, serialized by name. Only Unknown is
 * numbered explicitly (0). The rest take 1 to 8 in alphabetical declaration order, so inserting a
 * member renumbers those after it; WaitingForCameraReady is currently 8.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    [DataContract(Namespace = "http://schemas.devices.example/saturn/common/ebsd", Name = "EbsdPixelAcquisitionState")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EbsdPixelAcquisitionState
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Exposing,

        [EnumMember]
        Idle,

        [EnumMember]
        PauseCommandReceived,

        [EnumMember]
        PixelMoving,

        [EnumMember]
        PostAcquisition,

        [EnumMember]
        StartDelay,

        [EnumMember]
        WaitingForBuffersAvailable,

        [EnumMember]
        WaitingForCameraReady,
    }
}
