using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    /// <summary>
    /// Int16 on the wire with explicit numbers, so existing values must keep their numbers.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Values used over the wire in protocol, Int16 is plenty.")]
    public enum FileType : short
    {
        /// <summary>
        /// Zero is the default, so a caller that never sets the type sends Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Globally readable, global only for writing.
        /// </summary>
        Client_FullyGlobal = 1,
        /// <summary>
        /// Private to the client.
        /// </summary>
        Client_Private = 2,
        /// <summary>
        /// Globally readable, private only for writing.
        /// </summary>
        Client_TypeGlobal = 3,
        /// <summary>
        /// Firmware Internal access only.
        /// </summary>
        FirmwareInternal = 4
    }
}
