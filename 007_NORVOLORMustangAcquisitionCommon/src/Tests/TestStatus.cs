namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Defines the different states of a test during its lifetime.
    /// </summary>
    [DataContract(Name = "TestStatus", Namespace = "http://vendor.example/saturn/common/tests")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum TestStatus
    {

        /// <summary>
        /// The status is unknown. This should never be returned as a status to external clients.
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// The test instance has been created.
        /// </summary>
        [EnumMember]
        Created,

        /// <summary>
        /// The test cannot be to be executed because of a misconfiguration.
        /// </summary>
        [EnumMember]
        CouldNotExecute,

        /// <summary>
        /// The test was started and is currently running.
        /// </summary>
        [EnumMember]
        Running,

        /// <summary>
        /// The test could not complete because of an unrecoverable condition.
        /// A typical example of this condition would be a test verifying the +24V DET supply
        /// fails because +24V has is above the maximum nominal range.
        /// </summary>
        [EnumMember]
        Faulted,

        /// <summary>
        /// The test ran until completion, but was canceled externally.
        /// </summary>
        [EnumMember]
        Canceled,

        /// <summary>
        /// The test ran to completion successfully.
        /// </summary>
        [EnumMember]
        RanToCompletion,

        /// <summary>
        /// The test has been ended.
        /// </summary>
        [EnumMember]
        Ended,

        /// <summary>
        /// The test is paused. JSON carries this value by its name and the data contract by its
        /// member name, so renaming it breaks existing clients. Its numeric value follows
        /// declaration order, so new members belong after NotCreated.
        /// </summary>
        [EnumMember]
        Paused,

        /// <summary>
        /// The test wasn't created
        /// </summary>
        [EnumMember]
        NotCreated
    }
}
