/*
 * Tags a directory entry as a directory or a file; the short values are explicit, so they stay
 * fixed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Values used over the wire in protocol, Int16 is plenty.")]
    [DataContract(Namespace = "http://schemas.vendor.example/saturn/common/stream/filesystem", Name = "DirectoryEntryType")]
    public enum DirectoryEntryType : short
    {
        /// <summary>
        /// Zero is default(DirectoryEntryType), so an unset value reads as Unknown.
        /// </summary>
        [EnumMember]
        // ReSharper disable once UnusedMember.Global
        Unknown = 0,
        [EnumMember]
        Directory = 1,
        [EnumMember]
        File = 2,
    }
}
