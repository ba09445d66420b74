namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Collections;
    using System.Security.Permissions;
    using System.Collections.Generic;

    /// <summary>
    /// An exception thrown by the PropertyObject when it cannot obtain an object to the property that was requested
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Nope - absolutely not as caller needs to use the provided constructor only, with all parameters filled in!")]
    public class PropertyObjectInvocationException : Exception
    {
        /// <summary>
        /// Data is backed by this private dictionary, so only the three context entries set in the
        /// constructor appear.
        /// </summary>
        private IDictionary data;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectInvocationException" /> class.
        /// </summary>
        /// <param name="bag">The bag being accessed when the exception occurred (cannot be null).</param>
        /// <param name="propertyPath">The property path that was being accessed when the exception occurred (cannot be null).</param>
        /// <param name="exception">The exception that caused the property invocation to fail</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "String formatted in a string does not need a format specification")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)", Justification = "String formatted in a string does not need a format specification")]
        public PropertyObjectInvocationException(IPropertyBag bag, PropertyPath propertyPath, Exception exception)
            : base(string.Format("Accessing Bag:'{0}', Property:'{1}' threw an exception", bag.Name, propertyPath), exception)
        {
            // bag.Name is read once for the message and once here. A null bag throws a
            // NullReferenceException from the base call, before this line runs.
            this.PropertyBagName = bag.Name;
            this.FullPath = propertyPath;
            // The time recorded is local time, not UTC.
            this.LocalTime = DateTime.Now;
            
            // The same values are exposed both through Data and through the typed properties for
            // callers that only inspect Data.
            this.data = new Dictionary<string,object>()
            {
                {"PropertyBagName", this.PropertyBagName},
                {"FullPath", this.FullPath},
                {"LocalTime", this.LocalTime}
            };
        }

        /// <summary>
        /// Gets a collection of key/value pairs that provide additional user-defined information about the exception.
        /// </summary>
        public override IDictionary Data
        {
            // The override replaces the base dictionary, so entries the base class would add
            // elsewhere are not visible through this property.
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// Gets the name of the property bag that was being accessed when this exception was thrown.
        /// </summary>
        public string PropertyBagName { get; }

        /// <summary>
        /// Gets the property path that was being accessed when this exception was thrown.
        /// </summary>
        public PropertyPath FullPath { get; }

        /// <summary>
        /// Gets the local time when this exception was created.
        /// </summary>
        public DateTime LocalTime { get; }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info", "info must be provided");
            }

            // These names must match any deserializing reader. FullPath is recorded with type
            // string, not PropertyPath.
            info.AddValue("PropertyBagName", this.PropertyBagName, typeof(string));
            info.AddValue("FullPath", this.FullPath?.ToString(), typeof(string));
            info.AddValue("LocalTime", this.LocalTime, typeof(DateTime));

            // Call the base class...
            base.GetObjectData(info, context);
        }
    }
}
