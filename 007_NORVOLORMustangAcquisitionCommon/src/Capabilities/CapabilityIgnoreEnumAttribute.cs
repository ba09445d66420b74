using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    ///     Marks an enum member that is left out when a capability list is created from the enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CapabilityIgnoreEnumAttribute : Attribute
    {
    }
}
