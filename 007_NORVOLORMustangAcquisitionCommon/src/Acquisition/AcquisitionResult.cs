using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// Unlike the other enums here, it has no StringEnumConverter, so Json.NET writes it as a
    /// number. Its default value is Unknown.
    /// </summary>
    [DataContract(
        Name = "AcquisitionResult",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    public enum AcquisitionResult
    {
        /// <summary>
        ///     The acquisition result is unknown
        /// </summary>
        [EnumMember()]
        Unknown,
        
        /// <summary>
        ///     Acquisition successfully completed
        /// </summary>
        [EnumMember()]
        CompletedOk,
        
        /// <summary>
        ///     Acquisition was aborted
        /// </summary>
        [EnumMember()]
        Aborted,

        /// <summary>
        ///     Acquisition has failed
        /// </summary>
        [EnumMember()]
        Failed
    }
}
