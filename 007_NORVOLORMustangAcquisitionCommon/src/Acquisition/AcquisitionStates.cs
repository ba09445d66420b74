using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    ///     Acquisition states
    /// </summary>
    [DataContract(
        Name = "AcquisitionStates",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum AcquisitionStates
    {
        /// <summary>
        ///     No state set
        /// </summary>
        [EnumMember]
        None = 0x00000000,

        /// <summary>
        /// Acquisition is acquiring
        /// </summary>
        [EnumMember()]
        Acquiring = 0x00000001,

        /// <summary>
        /// Acquisition is synchronized
        /// </summary>
        [EnumMember()]
        Synchronized = 0x00000002,

        /// <summary>
        /// Acquisition is stopping
        /// </summary>
        [EnumMember()]
        Stopping = 0x00000004,

        /// <summary>
        /// Acquisition is in the process of pausing
        /// </summary>
        [EnumMember()]
        Pausing = 0x00000008,

        /// <summary>
        /// Acquisition is paused
        /// </summary>
        [EnumMember()]
        Paused = 0x00000010,

        /// <summary>
        /// Acquisition is resuming
        /// </summary>
        [EnumMember()]
        Resuming = 0x00000020,

        /// <summary>
        /// The older name of Acquiring (PropertyChangeHelper).
        /// </summary>
        Running = Acquiring,
    }
}
