using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.BasicDiagnostic
{
    /// <summary>
    /// Class to define a structure for Basic Diagnostic Message
    /// </summary>
    [DataContract(Name= "BasicDiagnosticMessage", Namespace= "http://sentinel.example/saturn/common/sentinel/basicdiagnostic")]
    [Serializable]
    public class BasicDiagnosticMessage: CommonFields
    {
        /// <summary>
        /// List of diagonstics including a UID and key values
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName ="Diagnostics",Order=11)]
        private List<KeyValuePair<string, string>> diagnostics;

        /// <summary>
        /// Date and Time at which diagnostics were retrieved
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName= "DateTime",Order=8)]
        public String DateTime { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public BasicDiagnosticMessage()
        {
            // This MessageType text identifies the message to the receiver and must not change. An
            // empty Diagnostics array is sent when nothing is added.
            MessageType = "BasicDiagnosticMessage";
            diagnostics = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Function to Add Diagnostics to the list
        /// </summary>
        public void AddDiagnostic(SetMode mode, params KeyValuePair<string, string>[] diags)
        {
            // ModeReset replaces the existing diagnostics; otherwise the new pairs are appended,
            // and repeated keys are kept.
            if (mode == SetMode.ModeReset)
            {
                diagnostics.Clear();
            }

            diagnostics.AddRange(diags);
        }
    }
}
