namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Id for the results of a completed scan.
    /// </summary>
    [DataContract(Name = "ScanResult", Namespace = Names.Namespace)]
    public enum ScanResult
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown,
        
        /// <summary>
        /// Scan ok.
        /// </summary>
        [EnumMember]
        CompletedOk,
        
        /// <summary>
        /// The scan was aborted.
        /// </summary>
        [EnumMember]
        Aborted,
        
        /// <summary>
        /// The scan failed, log any error message and/or codes contributing to the Fail.
        /// </summary>
        [EnumMember]
        Failed,

        /// <summary>
        /// The scan is paused.
        /// </summary>
        [EnumMember]
        Paused
    }
}
