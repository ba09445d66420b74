using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    /// <summary>
    /// Object storing detector data storage capabilities of the device.
    /// </summary>
    [Serializable]
    [DataContract(Name = "DetectorDataStorageInfo", Namespace = "http://schemas.example/saturn/common/stream/filesystem")]
    public class DetectorDataStorageInfo
    {
        /// <summary>
        /// CapacityBytes is a uint, so reported storage cannot exceed 4 GiB minus one byte.
        /// </summary>
        public DetectorDataStorageInfo(bool storageSupported, uint capacityBytes)
        {
            StorageSupported = storageSupported;
            CapacityBytes = capacityBytes;
        }

        /// <summary>
        /// When <c>true</c>, allow reading or writing to the configured detector data storage.
        /// </summary>
        [DataMember]
        public bool StorageSupported { get; private set; }

        /// <summary>
        /// The size of the file system in bytes.
        /// </summary>
        [DataMember]
        public uint CapacityBytes { get; private set; }
    }
}
