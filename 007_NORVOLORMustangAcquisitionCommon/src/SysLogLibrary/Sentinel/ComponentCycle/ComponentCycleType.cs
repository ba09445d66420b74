namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentCycle
{
using System;
using System.Runtime.Serialization;

/// <summary>
/// Implements a <see cref="ComponentCycleType"/>
/// </summary>
[Serializable]
[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/sentinel/componentcycle", Name = "ComponentCycleType" )]
public static class ComponentCycleType
{

    /// <summary>
    /// Names of cycles assigned to a component
    /// </summary>
    public enum Name
    {

        /// <summary>
        /// No cycle in progress
        /// </summary>
        CycleNone = 0,

        /// <summary>
        /// The member has been opened.
        /// </summary>
        CycleOpen = 1,

        /// <summary>
        /// The member has been closed
        /// </summary>
        CycleClose = 2,

        /// <summary>
        /// The member has been opened and closed
        /// </summary>
        CycleOpenAndClose = 3,
    }
}
}
