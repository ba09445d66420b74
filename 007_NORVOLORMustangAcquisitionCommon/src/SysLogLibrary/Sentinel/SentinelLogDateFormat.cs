namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
using System;
using System.Runtime.Serialization;

/// <summary>
/// Date format for tags in sentinel models
/// </summary>
[Serializable]
[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/sentinel", Name = "SentinelLogDateFormat")]
public static class SentinelLogDateFormat
{

    /// <summary>
    /// Standard format for date
    /// </summary>
    [DataMember]
    public const string Format = "yyyy-MM-ddTHH:mm:ssZ";
}
}
