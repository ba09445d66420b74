namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Provides information about write access to property in different states.
    /// </summary>
    [DataContract(Name = "WriteAccess", Namespace = "http://schemas.vendor.example/saturn/common/capabilities")]
    [System.Flags]
    public enum WriteAccess
    {
        /// <summary>
        /// A flags enum, so states are combined with bitwise OR. None means the property is never
        /// writable.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Gets the implicit value 1, which makes it the lowest flag bit.
        /// </summary>
        [EnumMember]
        WhenIdle,

        [EnumMember]
        WhenAcquiring = 2, // must be 2 not WhenIdle * 2

        [EnumMember]
        WhenPaused = 4, // must be 4, not WhenAcquiring * 2

        /// <summary>
        /// The value is 1 | 2 | 4 = 7, which means writable in every state.
        /// </summary>
        [EnumMember]
        Any = WhenIdle | WhenAcquiring | WhenPaused,

        /// <summary>
        /// Names of the older state check (PropertyChangeHelper): writable when not acquiring,
        /// when acquiring, and in every state alike.
        /// </summary>
        AtAnyTime = WhenIdle,

        WhenRunning = WhenAcquiring,

        Independent = 8
    }
}
