namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Define an exception container that can be useed efficiently with REST service (not .NET remoting coupled).
    /// </summary>
    [Serializable]
    [DataContract(Name = "ExceptionEnvelope", Namespace = "http://schemas.saturn.example/saturn/common")]
    public class ExceptionEnvelope : ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionEnvelope"/> class. 
        /// Initializes a new instance of the <see cref="ExceptionEnvelope"/> class from a generic serialized demand object. An infrastructure method.
        /// </summary>
        /// <param name="info">
        /// The information needed to construct a new instance.
        /// </param>
        /// <param name="context">
        /// The streaming context to use for the constructed instance.
        /// </param>
        protected ExceptionEnvelope(SerializationInfo info, StreamingContext context)
        {
            // The guard runs before any read so that a null info fails with a clear argument error
            // instead of a NullReferenceException.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // These four entries are read without a guard. If one is missing, SerializationInfo
            // throws and the whole construction fails; every entry after them is optional.
            this.Data = (IDictionary)info.GetValue("Data", typeof(IDictionary));
            this.Message = info.GetString("Message");
            this.StackTrace = info.GetString("StackTrace");
            this.ExceptionType = (Type)info.GetValue("ExceptionType", typeof(Type));
            // From here on, a missing or unconvertible entry leaves its property null instead of
            // failing the deserialization.
            try
            {
                this.Action = info.GetString("Action");
            }
            catch
            {
                this.Action = null;
            }

            try
            {
                this.FaultCodeName = info.GetString("FaultCodeName");
            }
            catch
            {
                this.FaultCodeName = null;
            }
            
            try
            {
                // The array comes back as object[] and each element is cast to string. One
                // non-string element makes the whole array null.
                object[] reasonObj = (object[])info.GetValue("Reason", typeof(object[]));
                this.Reason = reasonObj.Cast<string>().ToArray();
            }
            catch
            {
                this.Reason = null;
            }
            
            try
            {
                object[] xmlLangObj = (object[])info.GetValue("XmlLang", typeof(object[]));
                this.XmlLang = xmlLangObj.Cast<string>().ToArray();
            }
            catch
            {
                this.XmlLang = null;
            }

            try
            {
                this.DetailType = (Type)info.GetValue("DetailType", typeof(Type));
            }
            catch
            {
                this.DetailType = null;
            }

            // Detail can only be read once its type is known, because GetValue needs the target
            // type. When DetailType is present, Detail is read without a guard and must be there.
            if (this.DetailType != null)
            {
                this.Detail = info.GetValue("Detail", this.DetailType);
            }

            try
            {
                // Only the text form of the inner exception is kept. It is rewrapped as a
                // TargetException, so the original inner type is lost. Empty or whitespace text
                // leaves InnerException null.
                var ieString = info.GetValue("InnerException", typeof(object)).ToString();
                if (!String.IsNullOrWhiteSpace(ieString))
                {
                    this.InnerException = new TargetException("Inner exception: " + ieString);
                }
            }
            catch
            {
            }
        }

        private ExceptionEnvelope(Exception e)
        {
            // The envelope holds the same Data dictionary instance as the exception, not a copy.
            this.Data = e.Data;
            this.Message = e.Message;
            this.StackTrace = e.StackTrace;
            this.ExceptionType = e.GetType();
            this.InnerException = e.InnerException;
        }

        /// <summary>
        /// Create an instance of <see cref="ExceptionEnvelope"/> based on a <paramref name="e"/> <see cref="Exception"/>.
        /// </summary>
        /// <param name="e">
        /// The exception
        /// </param>
        /// <returns>
        /// An instance of <see cref="ExceptionEnvelope"/>.
        /// </returns>
        public static ExceptionEnvelope Create(Exception e)
        {
            ExceptionEnvelope result = new ExceptionEnvelope(e);
            var fault = e as FaultException;

            if (fault != null)
            {
                result.Action = fault.Action;
                result.FaultCodeName = fault.Code.Name;
                // Reason and XmlLang are built from the same translation list in the same order.
                // Index i of each describes the same translation, and Throw relies on that
                // pairing.
                result.Reason = fault.Reason.Translations.Select(x => x.Text).ToArray();
                result.XmlLang = fault.Reason.Translations.Select(x => x.XmlLang).ToArray();

                // Only the generic FaultException form exposes Detail. It is read by reflection
                // because the detail type is not known here. DetailType records the runtime type
                // so the serialization constructor can read Detail back.
                if (e.GetType().IsGenericType)
                {
                    result.Detail = e.GetType().GetProperty("Detail").GetValue(e);
                    result.DetailType = result.Detail.GetType();
                }
            }

            return result;
        }

        /// <summary>
        /// Throw the described exception in <see cref="ExceptionEnvelope"/> along with it's stack trace.
        /// </summary>
        public void Throw()
        {
            Exception exception;
            // The constructor used depends on what was captured. With a detail, ExceptionType
            // needs a constructor taking that detail. With reasons, it needs one taking a
            // FaultReason. Otherwise no constructor runs at all.
            if (this.DetailType != null)
            {
                exception = (Exception)Activator.CreateInstance(this.ExceptionType, this.Detail);
            }
            else if ((this.Reason != null) && (this.XmlLang != null))
            {
                // Reason and XmlLang must have equal lengths. A shorter XmlLang throws
                // IndexOutOfRangeException inside the loop.
                var faultText = new FaultReasonText[this.Reason.Length];
                for (var i = 0; i < this.Reason.Length; i++)
                {
                    faultText[i] = new FaultReasonText(this.Reason[i], this.XmlLang[i]);
                }

                exception = (Exception)Activator.CreateInstance(this.ExceptionType, new FaultReason(faultText));
            }
            else
            {
                // No constructor runs here, so message, trace and inner exception come only from
                // the field writes below.
                exception = (Exception)FormatterServices.GetUninitializedObject(this.ExceptionType);
            }

            // These are private fields of System.Exception. If a runtime lacks one, GetField
            // returns null and SetValue throws.
            typeof(Exception).GetField("_message", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(
                exception, this.Message);
            // The saved trace goes into the remote stack trace field. The thrown exception then
            // reports the original trace ahead of the rethrow location.
            typeof(Exception).GetField("_remoteStackTraceString", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(
                exception, this.StackTrace);
            typeof(Exception).GetField("_innerException", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(
                exception, this.InnerException);

            throw exception;
        }

        /// <summary>
        /// Gets or sets the Data.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Unknown")]
        [DataMember]
        public IDictionary Data { get; set; }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the StackTrace.
        /// </summary>
        [DataMember]
        public string StackTrace { get; set; }

        /// <summary>
        /// Gets or sets the ExceptionType.
        /// </summary>
        [DataMember]
        public Type ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the Action.
        /// </summary>
        [DataMember]
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the FaultCodeName.
        /// </summary>
        [DataMember]
        public string FaultCodeName { get; set; }

        /// <summary>
        /// Gets or sets the Reason.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Unknown")]
        [DataMember]
        public string[] Reason { get; set; }

        /// <summary>
        /// Gets or sets the XmlLang.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Unknown")]
        [DataMember]
        public string[] XmlLang { get; set; }

        /// <summary>
        /// Gets or sets the Detail.
        /// </summary>
        [DataMember]
        public object Detail { get; set; }

        /// <summary>
        /// Gets or sets the DetailType.
        /// </summary>
        [DataMember]
        public Type DetailType { get; set; }

        /// <summary>
        /// Gets or sets the InnerException.
        /// </summary>
        [DataMember]
        public Exception InnerException { get; set; }

        #region ISerializable Implementation

        /// <summary>
        /// The hook for ISerializable.
        /// </summary>
        /// <param name="info">
        /// Contains the information needed to serialize the object.
        /// </param>
        /// <param name="context">
        /// Contains the StreamingContext to use when serializing this.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// When info is null.
        /// </exception>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The runtime type of Data is used, so Data must be non-null here or GetType throws.
            info.AddValue("Data", this.Data, this.Data.GetType());
            info.AddValue("Message", this.Message, typeof(string));
            info.AddValue("StackTrace", this.StackTrace, typeof(string));
            info.AddValue("ExceptionType", this.ExceptionType, typeof(Type));
            info.AddValue("Action", this.Action, typeof(string));
            info.AddValue("FaultCodeName", this.FaultCodeName, typeof(string));
            info.AddValue("Reason", this.Reason, typeof(string[]));
            info.AddValue("XmlLang", this.XmlLang, typeof(string[]));
            info.AddValue("DetailType", this.DetailType, typeof(Type));
            // Detail is written without a declared type. Its type travels separately under
            // DetailType so that reading can ask for it by type.
            info.AddValue("Detail", this.Detail);
            info.AddValue("InnerException", this.InnerException, typeof(Type));
        }

        #endregion
    }
}
