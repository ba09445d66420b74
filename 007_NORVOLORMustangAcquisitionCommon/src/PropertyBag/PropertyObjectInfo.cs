namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Runtime.Serialization;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    /// <summary>
    /// Describes one property of a bag: its path, display text, value type, units, access and
    /// storage. Sent over JSON and WCF.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyObjectInfo", Namespace = "http://vendor.example/saturn/common/propertybag")]
    public class PropertyObjectInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectInfo"/> class for deserialization.
        /// </summary>
        protected PropertyObjectInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectInfo"/> class as a copy.
        /// </summary>
        public PropertyObjectInfo(PropertyObjectInfo other)
            : this(other == null ? null : other.FullPath, other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectInfo"/> class as a copy under another path.
        /// </summary>
        public PropertyObjectInfo(PropertyPath fullPath, PropertyObjectInfo other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            FullPath = fullPath;
            DisplayName = other.DisplayName;
            ObjectDataType = other.ObjectDataType;
            Units = other.Units;
            AccessType = other.AccessType;
            RetrivalType = other.RetrivalType;
            FormatString = other.FormatString;
            Capability = other.Capability;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectInfo"/> class.
        /// </summary>
        public PropertyObjectInfo(PropertyPath fullPath, string displayName, string objectDataType, string units, PropertyObjectAccessType accessType, PropertyObjectStorageType retrivalType, string formatString, ICapability capability = null)
        {
            FullPath = fullPath;
            DisplayName = displayName;
            ObjectDataType = objectDataType;
            Units = units;
            AccessType = accessType;
            RetrivalType = retrivalType;
            FormatString = formatString;
            Capability = capability;
        }

        /// <summary>Gets the full path of the property.</summary>
        [DataMember]
        public PropertyPath FullPath { get; private set; }

        /// <summary>Gets the text shown for the property.</summary>
        [DataMember]
        public string DisplayName { get; private set; }

        /// <summary>Gets the name of the value's type, such as "System.Int32".</summary>
        [DataMember]
        public string ObjectDataType { get; private set; }

        /// <summary>Gets the units of the value.</summary>
        [DataMember]
        public string Units { get; private set; }

        /// <summary>Gets how the property may be accessed.</summary>
        [DataMember]
        public PropertyObjectAccessType AccessType { get; private set; }

        /// <summary>Gets how the property's value is stored.</summary>
        [DataMember]
        public PropertyObjectStorageType RetrivalType { get; private set; }

        /// <summary>Gets the format string used to show the value.</summary>
        [DataMember]
        public string FormatString { get; private set; }

        /// <summary>Gets or sets the capability (allowed values) of the property.</summary>
        [DataMember]
        public ICapability Capability { get; set; }

        /// <summary>Tells whether the property can be read.</summary>
        public bool IsReadable()
        {
            return (AccessType & PropertyObjectAccessType.Read) == PropertyObjectAccessType.Read;
        }

        /// <summary>Tells whether the property can be written.</summary>
        public bool IsWritable()
        {
            return (AccessType & PropertyObjectAccessType.Write) == PropertyObjectAccessType.Write;
        }
    }
}
