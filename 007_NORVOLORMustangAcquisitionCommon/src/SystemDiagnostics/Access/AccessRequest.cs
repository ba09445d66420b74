/*
 * Holds processor details and access request details and converts them to and from XML. Each type
 * writes itself through its XElement property and reads itself back through a constructor taking
 * that element. That constructor rejects versions above its supported maximum and reports every
 * failure as InvalidDataException. AccessRequest adds a transport form, base64 text of the saved
 * XML, produced by Encode and read by Decode; its SHA256 property hashes that encoded form. Both
 * types define value equality with ordinal case-insensitive string comparison and matching hash
 * codes.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Security;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
    /// <summary>
    /// All properties are get-only and are set either from constructor arguments or from a
    /// Processor element.
    /// </summary>
    public class Processor
    {
        private const string ELEMENTNAME_DISPLAY_NAME = "DisplayName";

        private const string ELEMENTNAME_EMAIL_ADDRESS = "EMailAddress";

        private const string ELEMENTNAME_JOB_TITLE = "JobTitle";

        private const string ELEMENTNAME_LOCATION = "Location";

        private const string ELEMENTNAME_PROCESSOR = "Processor";

        private const string ELEMENTNAME_TELEPHONE_NUMBER = "TelephoneNumber";

        private const string ELEMENTNAME_USERNAME = "UserName";

        private const string ELEMENTNAME_VERSION = "Version";

        /// <summary>
        /// Highest Version the parsing constructor accepts; a larger value is rejected before any
        /// other field is read.
        /// </summary>
        private const int MAX_PROCESSOR_VERSION_SUPPORTED = 1;

        public Processor(string userName, string displayName, string emailAddress, string jobTitle, string location, string telephoneNumber)
        {
            UserName = userName;
            DisplayName = displayName;
            EmailAddress = emailAddress;
            JobTitle = jobTitle;
            Location = location;
            TelephoneNumber = telephoneNumber;
            // New instances are written as version 1, so the parsing constructor can read them
            // back.
            Version = 1;
        }

        /// <summary>
        /// A missing string element becomes null, because the explicit string cast of a null
        /// XElement returns null. A missing or non-numeric Version makes the int cast throw, and
        /// the catch turns that into InvalidDataException.
        /// </summary>
        internal Processor(XElement processorElement)
        {
            if (processorElement == null)
            {
                throw new ArgumentNullException(nameof(processorElement));
            }

            try
            {
                Version = (int)processorElement.Element(ELEMENTNAME_VERSION);
                if (Version > MAX_PROCESSOR_VERSION_SUPPORTED)
                {
                    throw new FileFormatException($"The processor details version is in a newer format and cannot be decoded.  Processor version: {Version}, supported version: {MAX_PROCESSOR_VERSION_SUPPORTED}");
                }

                UserName = (string)processorElement.Element(ELEMENTNAME_USERNAME);
                DisplayName = (string)processorElement.Element(ELEMENTNAME_DISPLAY_NAME);
                EmailAddress = (string)processorElement.Element(ELEMENTNAME_EMAIL_ADDRESS);
                JobTitle = (string)processorElement.Element(ELEMENTNAME_JOB_TITLE);
                Location = (string)processorElement.Element(ELEMENTNAME_LOCATION);
                TelephoneNumber = (string)processorElement.Element(ELEMENTNAME_TELEPHONE_NUMBER);
            }
            catch (Exception ex)
            {
                // Every failure, including the FileFormatException for a newer version, leaves as
                // InvalidDataException carrying only the inner message, so callers catch one type.
                throw new InvalidDataException("Failed to decode the processor details: " + ex.Message);
            }
        }

        public string DisplayName { get; }

        public string EmailAddress { get; }

        /// <summary>
        /// Version must match exactly and each string must match ordinally ignoring case, so "ABC"
        /// equals "abc"; two nulls are equal, but null and an empty string are not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Processor other = obj as Processor;
            if (other == null)
                return false;

            if (Version != other.Version)
                return false;

            if (!string.Equals(UserName, other.UserName, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(EmailAddress, other.EmailAddress, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(JobTitle, other.JobTitle, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(Location, other.Location, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(TelephoneNumber, other.TelephoneNumber, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// Combines the fields Equals compares, in a fixed order; multiplication binds tighter than
        /// XOR, so each step is (16777619 * hash) ^ field. Strings hash case-insensitively, so
        /// objects equal under Equals get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = -2128831035;
            hash = 16777619 * hash ^ Version.GetHashCode();
            hash = 16777619 * hash ^ GetStringHash(UserName);
            hash = 16777619 * hash ^ GetStringHash(DisplayName);
            hash = 16777619 * hash ^ GetStringHash(EmailAddress);
            hash = 16777619 * hash ^ GetStringHash(JobTitle);
            hash = 16777619 * hash ^ GetStringHash(Location);
            hash = 16777619 * hash ^ GetStringHash(TelephoneNumber);
            return hash;
        }

        private static int GetStringHash(string value)
        {
            // Null hashes to 0, which keeps two null fields hashing alike, as Equals treats them
            // as equal.
            return value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(value);
        }

        public string JobTitle { get; }

        public string Location { get; }

        public string TelephoneNumber { get; }

        public string UserName { get; }

        public int Version { get; }

        /// <summary>
        /// Builds a new element on each access, using the names the parsing constructor reads. A
        /// null string property is written as an empty element and reads back as an empty string,
        /// so a round-tripped object can differ under Equals.
        /// </summary>
        internal XElement XElement
        {
            get
            {
                XElement processorElement = new XElement(ELEMENTNAME_PROCESSOR);
                processorElement.Add(new XElement(ELEMENTNAME_VERSION, Version));
                processorElement.Add(new XElement(ELEMENTNAME_USERNAME, UserName));
                processorElement.Add(new XElement(ELEMENTNAME_DISPLAY_NAME, DisplayName));
                processorElement.Add(new XElement(ELEMENTNAME_EMAIL_ADDRESS, EmailAddress));
                processorElement.Add(new XElement(ELEMENTNAME_JOB_TITLE, JobTitle));
                processorElement.Add(new XElement(ELEMENTNAME_LOCATION, Location));
                processorElement.Add(new XElement(ELEMENTNAME_TELEPHONE_NUMBER, TelephoneNumber));
                return processorElement;
            }
        }

        /// <summary>
        /// The reference check covers the same instance and two nulls; after it, a single null
        /// means unequal, and Equals settles the rest.
        /// </summary>
        public static bool operator ==(Processor processor1, Processor processor2)
        {
            if (ReferenceEquals(processor1, processor2))
                return true;

            if (ReferenceEquals(processor1, null) || ReferenceEquals(processor2, null))
                return false;

            return processor1.Equals(processor2);
        }

        public static bool operator !=(Processor processor1, Processor processor2)
        {
            return !(processor1 == processor2);
        }
    }

    /// <summary>
    /// Immutable request record filled either from the full-argument constructor or from a Request
    /// element.
    /// </summary>
    public class AccessRequest
    {
        private const string ELEMENTNAME_DURATION = "Duration";

        /// <summary>
        /// This exact string is the element name both written and read; changing it would stop
        /// elements written with it from being read.
        /// </summary>
        private const string ELEMENTNAME_FIRMWARE_VERSION = "FirmwarVersion";

        private const string ELEMENTNAME_HOST_DETAILS_FRIENDLY_NAME = "HostDetails_FriendlyName";

        private const string ELEMENTNAME_HOST_DETAILS_UNIQUE_ID = "HostDetails_UniqueId";

        private const string ELEMENTNAME_HOSTNAME = "HostName";

        private const string ELEMENTNAME_KEY = "Key";

        private const string ELEMENTNAME_PRODUCT_MODEL = "ProductModel";

        private const string ELEMENTNAME_REASON = "Reason";

        private const string ELEMENTNAME_REQUEST = "Request";

        private const string ELEMENTNAME_REQUESTED_FEATURES = "RequestedFeatures";

        private const string ELEMENTNAME_REQUESTOR_NAME = "RequestorName";

        private const string ELEMENTNAME_REQUESTOR_TELEPHONE = "RequestorTelephone";

        private const string ELEMENTNAME_SERIAL_NUMBER = "SerialNumber";

        private const string ELEMENTNAME_SYSTEM_LOCATION = "SystemLocation";

        private const string ELEMENTNAME_TIME_DEVICE_UTC = "Time_Device_UTC";

        private const string ELEMENTNAME_TIME_HOST_UTC = "Time_Host_UTC";

        private const string ELEMENTNAME_VERSION = "Version";

        private const int MAX_REQUEST_VERSION_SUPPORTED = 1;

        /// <summary>
        /// The backing fields keep each DateTime as supplied, including its Kind; the public
        /// properties convert it on every read.
        /// </summary>
        private DateTime time_Device_UTC;

        private DateTime time_Host_UTC;

        public AccessRequest(DateTime time_Device_UTC, DateTime time_Host_UTC, ProductModel productModel, uint serialNumber, string hostName, string firmwareVersion, string systemLocation, HostDetails hostDetails, string requestorName, string requestorTelephone, AccessFeature requestedFeatures, AccessDuration duration, string reason)
        {
            Time_Device_UTC = time_Device_UTC;
            Time_Host_UTC = time_Host_UTC;
            ProductModel = productModel;
            SerialNumber = serialNumber;
            HostName = hostName;
            FirmwareVersion = firmwareVersion;
            SystemLocation = systemLocation;
            HostDetails = hostDetails;
            RequestorName = requestorName;
            RequestorTelephone = requestorTelephone;
            RequestedFeatures = requestedFeatures;
            Duration = duration;
            Reason = reason;
            // New instances are written as version 1, so the parsing constructor can read them
            // back.
            Version = 1;
            // The key is looked up with the serial number as at least six uppercase hex digits,
            // the form GetSerialNumber parses: 107187 gives "01A2B3". Serial numbers above
            // 0xFFFFFF produce more than six digits.
            Key = CryptoSecurity.GetPublicKey(SerialNumber.ToString("X6"));
        }

        public AccessRequest(XElement requestElement)
        {
            if (requestElement == null)
            {
                throw new ArgumentNullException(nameof(requestElement));
            }

            try
            {
                // Version is read and checked first, so a newer request fails before any field
                // whose format may differ is parsed.
                Version = (int)requestElement.Element(ELEMENTNAME_VERSION);
                if (Version > MAX_REQUEST_VERSION_SUPPORTED)
                {
                    throw new FileFormatException($"The access request version is in a newer format and cannot be decoded.  Request version: {Version}, supported version: {MAX_REQUEST_VERSION_SUPPORTED}");
                }

                // The DateTime, uint and Guid casts parse the XML text forms XElement writes; a
                // missing element makes the cast throw, which is reported as InvalidDataException.
                Time_Device_UTC = (DateTime)requestElement.Element(ELEMENTNAME_TIME_DEVICE_UTC);
                Time_Host_UTC = (DateTime)requestElement.Element(ELEMENTNAME_TIME_HOST_UTC);
                // Enum.Parse reads the enum name that XElement wrote from the value's ToString. A
                // combined flags value written as a comma-separated list parses back to the same
                // bits; a missing element passes null and throws.
                ProductModel = (ProductModel)Enum.Parse(typeof(ProductModel), (string)requestElement.Element(ELEMENTNAME_PRODUCT_MODEL));
                SerialNumber = (uint)requestElement.Element(ELEMENTNAME_SERIAL_NUMBER);
                HostName = (string)requestElement.Element(ELEMENTNAME_HOSTNAME);
                FirmwareVersion = (string)requestElement.Element(ELEMENTNAME_FIRMWARE_VERSION);
                SystemLocation = (string)requestElement.Element(ELEMENTNAME_SYSTEM_LOCATION);
                HostDetails = new HostDetails((Guid)requestElement.Element(ELEMENTNAME_HOST_DETAILS_UNIQUE_ID), (string)requestElement.Element(ELEMENTNAME_HOST_DETAILS_FRIENDLY_NAME));
                RequestorName = (string)requestElement.Element(ELEMENTNAME_REQUESTOR_NAME);
                RequestorTelephone = (string)requestElement.Element(ELEMENTNAME_REQUESTOR_TELEPHONE);
                RequestedFeatures = (AccessFeature)Enum.Parse(typeof(AccessFeature), (string)requestElement.Element(ELEMENTNAME_REQUESTED_FEATURES));
                Duration = (AccessDuration)Enum.Parse(typeof(AccessDuration), (string)requestElement.Element(ELEMENTNAME_DURATION));
                Reason = (string)requestElement.Element(ELEMENTNAME_REASON);
                // The key is taken as stored and is not recomputed from the serial number, so a
                // decoded request carries whatever key it was encoded with.
                Key = (string)requestElement.Element(ELEMENTNAME_KEY);
            }
            catch (Exception ex)
            {
                throw new InvalidDataException("Failed to decode the access request: " + ex.Message);
            }
        }

        /// <summary>
        /// Decodes an access request from a base64 encoded stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static AccessRequest Decode(System.IO.Stream stream)
        {
            try
            {
                // The reader is not disposed, so the caller's stream stays open and remains the
                // caller's to close.
                StreamReader streamReader = new StreamReader(stream);
                string base64Text = streamReader.ReadToEnd();
                // The whole stream is read as text and base64-decoded; non-base64 input throws
                // FormatException, which the general catch rewraps.
                byte[] xmlBytes = Convert.FromBase64String(base64Text);

                // DTDs are prohibited and no resolver is set, so the XML cannot pull in external
                // entities or documents; whitespace-only text nodes are dropped.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    IgnoreWhitespace = true
                };

                using (MemoryStream xmlStream = new MemoryStream(xmlBytes))
                using (XmlReader xmlReader = XmlReader.Create(xmlStream, settings))
                {
                    XElement requestElement = XElement.Load(xmlReader);
                    return new AccessRequest(requestElement);
                }
            }
            catch (InvalidDataException)
            {
                // InvalidDataException from the constructor already carries the decoding message,
                // so it passes on unchanged instead of being wrapped twice.
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidDataException("Failed to decode the access request: " + ex.Message);
            }
        }

        public AccessDuration Duration { get; }

        /// <summary>
        /// Encodes the access request as a base64 stream.
        /// </summary>
        /// <returns>The encoded stream, or null if encoding failed.</returns>
        public System.IO.Stream Encode()
        {
            try
            {
                using (MemoryStream xmlStream = new MemoryStream())
                {
                    // Saves the element built from the current property values; its bytes are then
                    // base64-encoded, the form Decode expects.
                    XElement.Save(xmlStream);
                    byte[] xmlBytes = xmlStream.ToArray();

                    MemoryStream encodedStream = new MemoryStream();
                    // The writer is flushed but not disposed, because disposing it would also
                    // close encodedStream before it is returned.
                    StreamWriter streamWriter = new StreamWriter(encodedStream);
                    string base64Text = Convert.ToBase64String(xmlBytes);
                    streamWriter.Write(base64Text);
                    streamWriter.Flush();
                    // Rewinds so the caller reads from the start; the caller owns the returned
                    // stream and must dispose it.
                    encodedStream.Seek(0, SeekOrigin.Begin);
                    return encodedStream;
                }
            }
            catch
            {
            }
            // Any failure while encoding is swallowed and shows only as a null result.
            return null;
        }

        /// <summary>
        /// Compares every field except FirmwareVersion, which GetHashCode also leaves out, so
        /// requests differing only in firmware version are equal. Strings compare ordinally
        /// ignoring case, and the times compare after conversion to UTC.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            AccessRequest other = obj as AccessRequest;
            if (other == null)
                return false;

            if (Version != other.Version)
                return false;

            if (Time_Device_UTC != other.Time_Device_UTC)
                return false;

            if (Time_Host_UTC != other.Time_Host_UTC)
                return false;

            if (ProductModel != other.ProductModel)
                return false;

            if (SerialNumber != other.SerialNumber)
                return false;

            if (!string.Equals(HostName, other.HostName, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(SystemLocation, other.SystemLocation, StringComparison.OrdinalIgnoreCase))
                return false;

            if (HostDetails != other.HostDetails)
                return false;

            if (!string.Equals(RequestorName, other.RequestorName, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(RequestorTelephone, other.RequestorTelephone, StringComparison.OrdinalIgnoreCase))
                return false;

            if (RequestedFeatures != other.RequestedFeatures)
                return false;

            if (Duration != other.Duration)
                return false;

            if (!string.Equals(Reason, other.Reason, StringComparison.OrdinalIgnoreCase))
                return false;

            if (!string.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        public string FirmwareVersion { get; }

        public override int GetHashCode()
        {
            int hash = -2128831035;
            hash = 16777619 * hash ^ Version.GetHashCode();
            hash = 16777619 * hash ^ Time_Device_UTC.GetHashCode();
            hash = 16777619 * hash ^ Time_Host_UTC.GetHashCode();
            hash = 16777619 * hash ^ ProductModel.GetHashCode();
            hash = 16777619 * hash ^ SerialNumber.GetHashCode();
            hash = 16777619 * hash ^ GetStringHash(HostName);
            hash = 16777619 * hash ^ GetStringHash(SystemLocation);
            // A null HostDetails contributes 0.
            hash = 16777619 * hash ^ (HostDetails?.GetHashCode() ?? 0);
            hash = 16777619 * hash ^ GetStringHash(RequestorName);
            hash = 16777619 * hash ^ GetStringHash(RequestorTelephone);
            hash = 16777619 * hash ^ RequestedFeatures.GetHashCode();
            hash = 16777619 * hash ^ Duration.GetHashCode();
            hash = 16777619 * hash ^ GetStringHash(Reason);
            hash = 16777619 * hash ^ GetStringHash(Key);
            return hash;
        }

        private static int GetStringHash(string value)
        {
            return value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(value);
        }

        public HostDetails HostDetails { get; }

        public string HostName { get; }

        public string Key { get; }

        public ProductModel ProductModel { get; }

        public string Reason { get; }

        public AccessFeature RequestedFeatures { get; }

        public string RequestorName { get; }

        public string RequestorTelephone { get; }

        public uint SerialNumber { get; }

        /// <summary>
        /// SHA256 hash of the encoded request, as a hex string.
        /// </summary>
        public string SHA256
        {
            // Recomputed on every read: the request is encoded afresh, and the bytes of the base64
            // text are hashed, not the raw XML. The result is 64 hex characters, two per hash
            // byte.
            get
            {
                using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
                {
                    using (MemoryStream hashInput = new MemoryStream())
                    {
                        using (System.IO.Stream encodedStream = Encode())
                        {
                            encodedStream.CopyTo(hashInput);
                        }

                        // CopyTo leaves hashInput at its end, so it is rewound; without this the
                        // hash would cover no bytes.
                        hashInput.Seek(0, SeekOrigin.Begin);
                        byte[] hash = sha256.ComputeHash(hashInput);
                        // X02 pads each byte to two uppercase digits, so 0x0A becomes "0A" rather
                        // than "A".
                        return string.Join(string.Empty, hash.Select(b => b.ToString("X02")));
                    }
                }
            }
        }

        public string SystemLocation { get; }

        public DateTime Time_Device_UTC
        {
            // ToUniversalTime runs on each read: a Utc value is returned unchanged, a Local value
            // is converted, and an Unspecified value is treated as local time and converted.
            get { return time_Device_UTC.ToUniversalTime(); }
            private set { time_Device_UTC = value; }
        }

        public DateTime Time_Host_UTC
        {
            get { return time_Host_UTC.ToUniversalTime(); }
            private set { time_Host_UTC = value; }
        }

        /// <summary>
        /// Reads HostDetails members directly, so, like the XElement property, it needs HostDetails
        /// to be non-null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Version:             {Version}");
            sb.AppendLine($"Time (device UTC):   {Time_Device_UTC}");
            sb.AppendLine($"Time (host UTC):     {Time_Host_UTC}");
            sb.AppendLine($"Product model:       {ProductModel}");
            sb.AppendLine($"Serial number:       {SerialNumber}");
            sb.AppendLine("Hostname:            " + HostName);
            sb.AppendLine("Firmware version:    " + FirmwareVersion);
            sb.AppendLine("System location:     " + SystemLocation);
            sb.AppendLine("Host friendly name:  " + HostDetails.FriendlyName);
            sb.AppendLine($"Host unique id:      {HostDetails.UniqueIdentifier}");
            sb.AppendLine("Requestor name:      " + RequestorName);
            sb.AppendLine("Requestor telephone: " + RequestorTelephone);
            sb.AppendLine($"Requested features:  {RequestedFeatures}");
            sb.AppendLine($"Requested duration:  {Duration}");
            sb.AppendLine("Reason:              " + Reason);
            return sb.ToString();
        }

        public int Version { get; }

        internal XElement XElement
        {
            get
            {
                XElement requestElement = new XElement(ELEMENTNAME_REQUEST);
                requestElement.Add(new XElement(ELEMENTNAME_VERSION, Version));
                // Times are written after UTC conversion, so the XML text carries the UTC form and
                // reads back as a Utc-kind DateTime.
                requestElement.Add(new XElement(ELEMENTNAME_TIME_DEVICE_UTC, Time_Device_UTC));
                requestElement.Add(new XElement(ELEMENTNAME_TIME_HOST_UTC, Time_Host_UTC));
                requestElement.Add(new XElement(ELEMENTNAME_PRODUCT_MODEL, ProductModel));
                requestElement.Add(new XElement(ELEMENTNAME_SERIAL_NUMBER, SerialNumber));
                requestElement.Add(new XElement(ELEMENTNAME_HOSTNAME, HostName));
                requestElement.Add(new XElement(ELEMENTNAME_FIRMWARE_VERSION, FirmwareVersion));
                requestElement.Add(new XElement(ELEMENTNAME_SYSTEM_LOCATION, SystemLocation));
                requestElement.Add(new XElement(ELEMENTNAME_HOST_DETAILS_FRIENDLY_NAME, HostDetails.FriendlyName));
                requestElement.Add(new XElement(ELEMENTNAME_HOST_DETAILS_UNIQUE_ID, HostDetails.UniqueIdentifier));
                requestElement.Add(new XElement(ELEMENTNAME_REQUESTOR_NAME, RequestorName));
                requestElement.Add(new XElement(ELEMENTNAME_REQUESTOR_TELEPHONE, RequestorTelephone));
                // Enums are written by name, the form Enum.Parse in the parsing constructor
                // expects.
                requestElement.Add(new XElement(ELEMENTNAME_REQUESTED_FEATURES, RequestedFeatures));
                requestElement.Add(new XElement(ELEMENTNAME_DURATION, Duration));
                requestElement.Add(new XElement(ELEMENTNAME_REASON, Reason));
                requestElement.Add(new XElement(ELEMENTNAME_KEY, Key));
                return requestElement;
            }
        }

        /// <summary>
        /// Same rules as Processor's operator: same reference or two nulls are equal, a single null
        /// is not, and Equals decides the rest.
        /// </summary>
        public static bool operator ==(AccessRequest accessRequest1, AccessRequest accessRequest2)
        {
            if (ReferenceEquals(accessRequest1, accessRequest2))
                return true;

            if (ReferenceEquals(accessRequest1, null) || ReferenceEquals(accessRequest2, null))
                return false;

            return accessRequest1.Equals(accessRequest2);
        }

        public static bool operator !=(AccessRequest accessRequest1, AccessRequest accessRequest2)
        {
            return !(accessRequest1 == accessRequest2);
        }
    }
}
