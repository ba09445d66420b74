/*
 * Maps the short JSON key "m" of a journal entry onto the MESSAGE property, and supplies a
 * contract resolver that undoes such renames.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    //getting journal data via json interface
    [Serializable]
    [DataContract(Name = "LogSrcJournalEntries", Namespace = "http://vendor.example/saturn/common/sentinel")]
    public class LogSrcJournalEntries
    {
        /// <summary>
        /// The parameterless constructor lets Json.NET create instances.
        /// </summary>
        public LogSrcJournalEntries()
        {
        }

        // Message, the "MESSAGE" in json format
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "m")]
        public string MESSAGE { get; set; }
    }


    // json property names back to the underlying member names
    public class LogSrcJournalEntriesServerRename : DefaultContractResolver
    {
        /// <summary>
        /// With this resolver every property is written and read under its C# member name, so
        /// MESSAGE appears as "MESSAGE" rather than the "m" set by JsonProperty.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var list = base.CreateProperties(type, memberSerialization);
            foreach (var prop in list)
            {
                prop.PropertyName = prop.UnderlyingName;
            }

            return list;
        }
    }
}
