using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    // Public Enum - controls updates to the PLTM state (in <see cref="PltmStateInfo"/>) when ControlParameterListTransfer is called
    [DataContract (Name = "PltmControl", Namespace = "http://vendor.example/saturn/pltm")]
    [JsonConverter (typeof (StringEnumConverter))]
    public enum PltmControl
    {
        /// <summary>
        /// Zero is kept as Unknown so a default control value requests nothing.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// user requests start/resume of list transfers - when parameter list is transferring
        /// => state => Issuing,  when waiting for free buffer space => "Updating"
        /// </summary>
        [EnumMember]
        Start = 1,

        /// <summary>
        /// user requests discarding the entire list, stops all transfers
        /// => state => Discarding, => state => Error_Cancel
        /// </summary>
        [EnumMember]
        Abort = 2,

        /// <summary>
        /// controls the pause mechanism for list transfers
        /// => state => Finishing,  => => state => Paused when PLTM completes the bursts currently in progress
        /// </summary>
        [EnumMember]
        Pause = 3,

        /// <summary>
        /// Resumes list transfers when pause mechanism was active
        /// => state => Issuing,  when waiting for acquisition system fifo buffers => "Updating"
        /// </summary>
        [EnumMember]
        Resume = 4
    }
}
