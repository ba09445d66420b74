/*
 * Holds the header fields shared by the message classes in this library, each of which derives
 * from CommonFields. Its constructor stamps the protocol spec, a zero message id, the not-set
 * device id and an empty tag list. The derived constructor then runs and sets MessageType. Every
 * member is marked for both DataContract and Newtonsoft JSON serialization, and SentinelLogger
 * writes these objects out as JSON.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Common fields class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel", Name = "CommonFields")]
    public class CommonFields
    {
        /// <summary>
        /// Copied into Spec by the constructor, so a new message carries this protocol version;
        /// Spec is internal and cannot be changed from outside the assembly.
        /// </summary>
        public const string IoTProtocolSpec = "1.0.3.0";

        /// <summary>
        /// Internal, so callers cannot set it; each derived constructor assigns its own type name,
        /// and JsonProperty makes Newtonsoft write it anyway.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "MessageType", Order = 1)]
        internal string MessageType { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DeviceId", Order = 2)]
        public string DeviceId { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "MessageId", Order = 3)]
        public int MessageId { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Spec", Order = 4)]
        internal string Spec { get; set; }
        internal static int messageId { get; set; }

        /// <summary>
        /// Private field serialized directly by both serializers; the Tags getter and AddTags are
        /// the only public ways to reach it.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Tags", Order = 5)]
        private Collection<string> tags;

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Origin", Order = 6)]
        public int Origin { get; set; } = 2;

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Compression", Order = 7)]
        public string Compression { get; set; } = "Off";

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Privacy", Order = 8)]
        public SentinelMessagePrivacy.Privacy Privacy { get; set; } = SentinelMessagePrivacy.Privacy.Private;

        /// <summary>
        /// Returns the live collection rather than a copy, so callers can add or remove tags
        /// directly.
        /// </summary>
        public Collection<string> Tags
        {
            get
            {
                return this.tags;
            }
        }

        /// <summary>
        /// Runs before any derived constructor body, so a subclass can overwrite any of these
        /// values.
        /// </summary>
        public CommonFields()
        {
            this.Spec = CommonFields.IoTProtocolSpec;
            this.MessageId = 0;
            this.DeviceId = SentinelLogger.SentinelDeviceIdNotSet;
            this.tags = new Collection<string>();
        }

        /// <summary>
        /// With SetMode.ModeReset the existing tags are cleared first; any other mode appends.
        /// Duplicates are kept, and ModeReset with no tags simply empties the list.
        /// </summary>
        public void AddTags(SetMode mode, params string[] tags)
        {
            if(mode == SetMode.ModeReset)
            {
                this.tags.Clear();
            }

            foreach (string tag in tags)
            {
                this.tags.Add(tag);
            }
        }
    }
}
