using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Errors
{
    /// <summary>
    /// Calss to define a structure for Error messages
    /// </summary>
    [DataContract(Name = "ErrorsMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/errors")]
    [Serializable]
    public class ErrorsMessage : CommonFields
    {
        /// <summary>
        /// List of error objects
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Errors", Order = 9)]
        private List<Error> errors;

        /// <summary>
        /// Date and Time at which the error arose
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 8)]
        public String DateTime { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public ErrorsMessage()
        {
            // Receivers can tell message kinds apart by MessageType, so this exact text must stay
            // fixed. The list is created here so AddError and serialization never meet a null
            // list.
            MessageType = "ErrorsMessage";
            errors = new List<Error>();
        }

        /// <summary>
        /// Function to Add error to the List
        /// </summary>
        public void AddError(string date, string message)
        {
            // Each call appends one entry; duplicates are kept, and order of calls is the order in
            // the Errors array.
            errors.Add(new Error(date, message));
        }

        /// <summary>
        /// Function to Add error to the List
        /// </summary>
        /// <param name="mode">Mode of setting the data</param>
        /// <param name="errors">Array of errors</param>
        public void AddError(SetMode mode, params Error[] errors)
        {
            // ModeReset empties the list first, so the call replaces the contents; any other mode
            // appends to what is already there.
            if (mode == SetMode.ModeReset)
            {
                this.errors.Clear();
            }

            // AddRange throws if the params array itself is null. Null elements inside it are
            // still added.
            this.errors.AddRange(errors);
        }
    }
}
