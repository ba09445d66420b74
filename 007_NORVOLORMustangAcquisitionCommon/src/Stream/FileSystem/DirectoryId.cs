/*
 * Names well-known directories by fixed short codes, which the IFileSystemClient overloads accept
 * in place of a path string; Unknown is zero, the default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Values used over the wire in protocol, Int16 is plenty.")]
    public enum DirectoryId : short
    {
        Unknown = 0,
        AppData = 1,
        DownstreamDeviceFirmware = 2,
        Firmware = 3,
        Logs = 4,
        Reports = 5,
        Specific = 6,
		Temporary = 7
    }
}
