/*
 * Announces an uploaded file, with a reason and a start and end time supplied as plain strings.
 * The constructor only sets MessageType. The FileName setter stores the name under a folder named
 * after the current MessageId, so MessageId must be assigned before FileName.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.FileUpload
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// File upload message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/fileupload", Name = "FileUploadMessage")]
    public class FileUploadMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the FileUploadMessage class.
        /// </summary>
        public FileUploadMessage() 
        {
            this.MessageType = "FileUploadMessage";
        }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Reason", Order = 8)]
        public string Reason { get; set; }
        
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "StartDateTime", Order = 9)]
        public string StartDateTime { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EndDateTime", Order = 10)]
        public string EndDateTime { get; set; }

        /// <summary>
        /// Serialized from the private field, so a message read back keeps its prefixed name.
        /// </summary>
        [DataMember(Name = "FileName", IsRequired = true)]
        [JsonProperty(PropertyName = "FileName", Order = 11)]
        private string fileName;

        public string FileName 
        {
            get
            {
                return this.fileName;
            }

            set 
            {
                // The prefix is read when the setter runs and is not refreshed if MessageId
                // changes later; MessageId 42 and value log.txt give 42\log.txt on Windows. Each
                // set builds from the new value, so setting twice does not stack prefixes.
                this.fileName = this.MessageId.ToString(CultureInfo.CurrentCulture) + Path.DirectorySeparatorChar + value;
            }
        }
    }
}
