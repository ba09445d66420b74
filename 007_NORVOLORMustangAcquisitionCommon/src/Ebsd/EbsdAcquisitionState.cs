/*
 * Gives the acquisition states fixed codes 1 to 3 and reserves 0 for Unknown, so an unset value
 * stands out. JSON and data-contract serialization write member names.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/ebsd" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum EbsdAcquisitionState
    {
        /// <summary>Unknown is never used.</summary>
        /// Lets us catch default non-initialised variables.
        [EnumMember]
        Unknown=0,

        [EnumMember]
        Acquiring=1,

        [EnumMember]
        Idle=2,

        [EnumMember]
        Paused = 3,
    }
}
