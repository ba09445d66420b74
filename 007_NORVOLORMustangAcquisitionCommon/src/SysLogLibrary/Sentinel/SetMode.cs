namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
using System;
using System.Runtime.Serialization;

/// <summary>
/// Allows appending or resetting a collection of properties
/// when transferring helf bag.
/// </summary>
[Serializable]
[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/sentinel", Name = "SetMode")]
public enum SetMode
{

    /// <summary>
    /// Unknown set mode
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Reset the previously known state of the start point set before appending the new values.
    /// </summary>
    ModeReset = 1,

    /// <summary>
    /// Keep the previously known state of the start point set before appending the new values.
    /// </summary>
    ModeAppend = 2,
}
}
