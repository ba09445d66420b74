using System;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Marks a member whose name an obfuscating build must keep (as for tests that call it by name).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
    }
}
