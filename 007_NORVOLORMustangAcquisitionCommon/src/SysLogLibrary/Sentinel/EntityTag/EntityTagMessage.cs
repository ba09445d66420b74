using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.EntityTag
{
    /// <summary>
    /// Class to define a structure for Entity Tag Message
    /// </summary>
    [DataContract(Name = "EntityTagMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/entitytag")]
    [Serializable]
    public class EntityTagMessage
    {
        /// <summary>
        /// List of tags to be set
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "SetTags", Order = 11)]
        private List<String> setTags;

        /// <summary>
        /// List of tags to be cleared
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ClearTags", Order = 12)]
        private List<String> clearTags;
        
        /// <summary>
        /// Name of the Entity to which the Tag applies
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Entity", Order = 9)]
        public String Entity { get; set; }

        /// <summary>
        /// Date and Time at which set or clear the entity
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 10)]
        public String DateTime { get; set; }


        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public EntityTagMessage(Collection<String> set, Collection<String> clear)
        {
            // Both lists are built before copying, so a message with empty inputs still serializes
            // empty arrays rather than nulls.
            setTags = new List<String>();
            clearTags = new List<String>();

            // AddRange throws ArgumentNullException if either collection is null, and the items
            // are copied, so later changes to the caller's collections do not show here.
            this.setTags.AddRange(set);
            this.clearTags.AddRange(clear);
        }
    }
}
