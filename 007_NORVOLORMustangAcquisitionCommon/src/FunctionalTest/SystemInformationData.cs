namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    using SystemControl.SystemInformation;

    /// <summary>
    /// System info data.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "SystemInformationData")]
    public class SystemInformationData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemInformationData"/> class.
        /// </summary>
        /// <param name="rpmSourceVersion">
        /// The RPM Source version.
        /// </param>
        /// <param name="buildTimeStamp">
        /// The build time stamp.
        /// </param>
        /// <param name="frameWorkVersion">
        /// The framework Version.
        /// </param>
        /// <param name="hardwareVersion">
        /// Hardware version.
        /// </param>
        /// <param name="hostName">
        /// The host name.
        /// </param>
        /// <param name="macAddress">
        /// The mac address.
        /// </param>
        /// <param name="plVersion">
        /// The PL Version.
        /// </param>
        /// <param name="productModel">
        /// The product Model.
        /// </param>
        /// <param name="serialNumber">
        /// The serial Number.
        /// </param>
        /// <param name="systemDateTime">
        /// The system date time.
        /// </param>
        /// <param name="updateProtocolVersion">
        /// The Update protocol version.
        /// </param>
        public SystemInformationData(
            string rpmSourceVersion, 
            string buildTimeStamp, 
            string frameWorkVersion, 
            int hardwareVersion, 
            string hostName, 
            string macAddress, 
            string plVersion, 
            ProductModel productModel, 
            uint serialNumber, 
            string systemDateTime, 
            string updateProtocolVersion)
        {
            // All version and time fields are kept as strings exactly as supplied, with no parsing
            // or validation.
            this.RpmSourceVersion = rpmSourceVersion;
            this.BuildTimeStamp = buildTimeStamp;
            this.FrameWorkVersion = frameWorkVersion;
            this.HardwareVersion = hardwareVersion;
            this.HostName = hostName;
            this.MacAddress = macAddress;
            this.PlVersion = plVersion;
            // The property is spelled Productmodel. Because DataMember gives no Name, renaming the
            // property changes the serialized member name.
            this.Productmodel = productModel;
            this.SerialNumber = serialNumber;
            this.SystemDateTime = systemDateTime;
            this.UpdateProtocolVersion = updateProtocolVersion;
        }

        /// <summary>
        /// Gets RpmSourceVersion.
        /// </summary>
        [DataMember]
        public string RpmSourceVersion { get; private set; }

        /// <summary>
        /// Gets BuildTimeStamp.
        /// </summary>
        [DataMember]
        public string BuildTimeStamp { get; private set; }

        /// <summary>
        /// Gets FrameWorkVersion.
        /// </summary>
        [DataMember]
        public string FrameWorkVersion { get; private set; }

        /// <summary>
        /// Gets HardwareVersion.
        /// </summary>
        [DataMember]
        public int HardwareVersion { get; private set; }

        /// <summary>
        /// Gets HostName.
        /// </summary>
        [DataMember]
        public string HostName { get; private set; }

        /// <summary>
        /// Gets MacAddress.
        /// </summary>
        [DataMember]
        public string MacAddress { get; private set; }

        /// <summary>
        /// Gets PlVersion.
        /// </summary>
        [DataMember]
        public string PlVersion { get; private set; }

        /// <summary>
        /// Gets Productmodel.
        /// </summary>
        [DataMember]
        public ProductModel Productmodel { get; private set; }

        /// <summary>
        /// Gets SerialNumber.
        /// </summary>
        [DataMember]
        public uint SerialNumber { get; private set; }

        /// <summary>
        /// Gets SystemDateTime.
        /// </summary>
        [DataMember]
        public string SystemDateTime { get; private set; }

        /// <summary>
        /// Gets UpdateProtocolVersion.
        /// </summary>
        [DataMember]
        public string UpdateProtocolVersion { get; private set; }
    }
}
