using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    /// <summary>
    /// Provides management of a simple object.
    /// </summary>
    /// <typeparam name="TValue">The type of the value of the property.</typeparam>
    public class PropertyObjectManager<TValue> : PropertyObjectManager, IPropertyObjectManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly log4net.ILog logConsole = log4net.LogManager.GetLogger("Console");

        private TypeConverter valueConverter;

        /// <summary>
        /// Converts an object to a nullable time span.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>Nullable TimeSpan.</returns>
        static TimeSpan? ConvertTimeSpanFromObject(object value)
        {
            log.DebugFormat(CultureInfo.InvariantCulture,
                "PropertyObjectManager: T ConvertFromObject T {0} value {1}",
                typeof(TValue), value);


            if (value == null)
                return null;

            TimeSpan returnValue;
            // A boxed TimeSpan? reports GetType() as TimeSpan, so the first check covers both;
            // strings go through the TimeSpan converter, anything else through Convert.ChangeType.
            if (typeof(TimeSpan) == value.GetType() || typeof(TimeSpan?) == value.GetType())
                returnValue = (TimeSpan)value;
            else if (value is string)
                returnValue = (TimeSpan)TypeDescriptor.GetConverter(typeof(TimeSpan)).ConvertFromInvariantString((string)value);
            else
                returnValue = (TimeSpan)Convert.ChangeType(value, typeof(TimeSpan), CultureInfo.InvariantCulture);

            return returnValue;
        }

        /// <summary>
        /// Private core constructor: checks accessors against the access type before storing them,
        /// so a Read property without a getter fails at construction rather than on first read.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="TODO - Alex - Needs review?")]
        private PropertyObjectManager
        (
            PropertyPath propertyPath,
            PropertyObjectAccessType accessType,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            Func<TimeSpan?, bool> executeAccessor = null
        )
        {
            // TestAccessors is virtual and runs before the derived constructor body, so an
            // override sees derived fields still unset.
            TestAccessors(propertyPath, accessType, getAccessor, setAccessor, executeAccessor);

            GetAccessor = getAccessor;
            SetAccessor = setAccessor;
            ExecuteAccessor = executeAccessor;
        }

        /// <summary>
        /// Initializes an instance of a typed <see cref="PropertyObject"/>.
        /// </summary>
        /// <param name="propertyPath">The unique id of this object.</param>
        /// <param name="displayString">The display name of this object.</param>
        /// <param name="units">The units of this object.</param>
        /// <param name="formatString">The format string to use to present the object.</param>
        /// <param name="accessType">The access type.</param>
        /// <param name="storageType">The storage type.</param>
        /// <param name="getAccessor">A delegate that can return the current value of the property.</param>
        /// <param name="setAccessor">A delegate that can change the current value of the property.</param>
        /// <param name="executeAccessor">A delegate that can ececute an object.</param>
        /// <param name="capability">The capability corresponding to this property.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Is fine")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Is fine")]
        public PropertyObjectManager
        (
            PropertyPath propertyPath,
            string displayString,
            string units,
            string formatString,
            PropertyObjectAccessType accessType,
            PropertyObjectStorageType storageType,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            Func<TimeSpan?, bool> executeAccessor = null,
            ICapability capability = null
        )
            :
            this(propertyPath, accessType, getAccessor, setAccessor, executeAccessor)
        {
            CreatePropertyObjectInfo(propertyPath, displayString, units, accessType, storageType, formatString, capability);
        }

        /// <summary>
        /// Initializes an instance of a typed <see cref="PropertyObject"/>.
        /// </summary>
        /// <param name="propertyPath">The unique id of this object.</param>
        /// <param name="displayString">The display name of this object.</param>
        /// <param name="accessType">The access type.</param>
        /// <param name="storageType">The storage type.</param>
        /// <param name="getAccessor">A delegate that can return the current value of the property.</param>
        /// <param name="setAccessor">A delegate that can change the current value of the property.</param>
        /// <param name="executeAccessor">A delegate that will execute the property.</param>
        /// <param name="capability">The capability corresponding to this property.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Is fine")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Is fine")]
        public PropertyObjectManager
        (
            PropertyPath propertyPath,
            string displayString,
            PropertyObjectAccessType accessType,
            PropertyObjectStorageType storageType,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            Func<TimeSpan?, bool> executeAccessor = null, 
            ICapability capability = null
        )
            :
            this(propertyPath, displayString, string.Empty, string.Empty, accessType, storageType, getAccessor, setAccessor, executeAccessor, capability)
        {
        }

        /// <summary>
        /// Initializes an instance of a typed <see cref="PropertyObject"/>.
        /// </summary>
        /// <param name="propertyPath">The unique id of this object.</param>
        /// <param name="accessType">The access type.</param>
        /// <param name="storageType">The storage type.</param>
        /// <param name="getAccessor">A delegate that can return the current value of the property.</param>
        /// <param name="setAccessor">A delegate that can change the current value of the property.</param>
        /// <param name="executeAccessor">A delegate that can ececute an object.</param>
        /// <param name="capability">The capability corresponding to this property.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Is fine")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Is fine")]
        public PropertyObjectManager
        (
            PropertyPath propertyPath,
            PropertyObjectAccessType accessType,
            PropertyObjectStorageType storageType,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            Func<TimeSpan?, bool> executeAccessor = null,
            ICapability capability = null
        )
            :
            this(propertyPath, accessType, getAccessor, setAccessor, executeAccessor)
        {
            // The check runs after the chained constructor has already used propertyPath in
            // TestAccessors.
            if (null == propertyPath)
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");

            // Missing attribute values fall back to the path text for the display name and to
            // empty strings for units and format.
            var epa = (PropertyAttribute)propertyPath.PropertyAttribute;
            if (epa != null)
            {
                CreatePropertyObjectInfo(propertyPath, epa.DisplayString ?? propertyPath.ToString(), epa.Units ?? string.Empty, accessType, storageType, epa.FormatString ?? string.Empty, capability);
                // A type mismatch between the attribute and TValue is only logged as a warning;
                // construction still succeeds.
                if (epa.ValueType != null && epa.ValueType != typeof(TValue))
                    logConsole.WarnFormat(
                        "Property bag type check: The object id, {0}, was specified in the property attribute with the type {1}, which is different from the property object declaraion: {2}",
                        propertyPath,
                        epa.ValueType,
                        typeof(TValue));
            }
            else
                CreatePropertyObjectInfo(propertyPath, propertyPath.ToString(), string.Empty, accessType, storageType, string.Empty, capability);
        }


        /// <summary>
        /// Verifies that get and set accessors are if a type is defined.
        /// </summary>
        /// <param name="accessType">The type to test access accessors against.</param>
        /// <param name="objectId">The property id of the accessors.</param>
        /// <param name="getAccessor">The get accessor.</param>
        /// <param name="setAccessor">The set accessor.</param>
        /// <param name="executeAccessor">The execute accessor.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "is fine")]
        protected virtual void TestAccessors(PropertyPath objectId, PropertyObjectAccessType accessType, Func<TValue> getAccessor, Action<TValue> setAccessor, Func<TimeSpan?, bool> executeAccessor)
        {
            // Read and ReadWrite need a getter; Write and ReadWrite need a setter; Execute needs
            // an executor. Other access types accept any combination, including all null.
            if (PropertyObjectAccessType.Read == accessType || PropertyObjectAccessType.ReadWrite == accessType)
                if (getAccessor == null)
                    throw new ArgumentNullException("getAccessor", "Read specified but getAccessor is null, object : " + objectId);

            if (PropertyObjectAccessType.Write == accessType || PropertyObjectAccessType.ReadWrite == accessType)
                if (setAccessor == null)
                    throw new ArgumentNullException("setAccessor", "Write specified but setAccessor is null, object : " + objectId);

            if (PropertyObjectAccessType.Execute == accessType)
                if (executeAccessor == null)
                    throw new ArgumentNullException("executeAccessor", "Execute specified but executeAccessor is null, object : " + objectId);
        }

        private void CreatePropertyObjectInfo(PropertyPath propertyPath, string displayString, string units, PropertyObjectAccessType accessType, PropertyObjectStorageType storageType, string formatString, ICapability capability)
        {
            // The data type is stored as the CLR type name of TValue, for example "System.Int32".
            PropertyObjectInfo = new PropertyObjectInfo(propertyPath, displayString, typeof(TValue).ToString(), units, accessType, storageType, formatString, capability);
        }

        /// <summary>
        /// Convert a JSON encoded parameter into a Typed object.
        /// </summary>
        /// <param name="value">The parameter containing JSON text</param>
        /// <returns>A typed object matching <see cref="TValue"/>.</returns>
        public object ConvertFromJSON(string value)
        {
            return ConvertFromJSON(value, typeof(TValue), false);
        }

        /// <summary>
        /// Converts any object to a typed value object matching this property object manager.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <returns>Typed object. May return null.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Unknown")]
        public object ConvertFromObject(object value)
        {
            log.DebugFormat(CultureInfo.InvariantCulture,
                "PropertyObjectManager: T ConvertFromObject T {0} value {1}",
                typeof(TValue), value);

            // A PropertyObject passed in is unwrapped to its Value first, so objects from another
            // manager can be assigned directly.
            var le = value as PropertyObject;
            if (le != null)
                value = le.Value;

            TValue ret;
            // Null passes through the cast, which throws NullReferenceException when TValue is a
            // non-nullable value type.
            if (value == null || typeof(TValue).IsAssignableFrom(value.GetType()))
                ret = (TValue)value;
            else if (value is string)
            {
                // The type converter is fetched on first string input and then reused for this
                // instance.
                if (valueConverter == null)
                    valueConverter = TypeDescriptor.GetConverter(typeof(TValue));
                ret = (TValue)valueConverter.ConvertFromInvariantString((string)value);
            }
            else if (typeof(TValue).IsEnum)
                ret = (TValue)Enum.Parse(typeof(TValue), value.ToString(), true);
            else
                ret = (TValue)Convert.ChangeType(value, typeof(TValue), CultureInfo.InvariantCulture);

            return ret;
        }

        /// <summary>
        /// Gets the value of this property as a primitive type. 
        /// This can thow an InvalidOperationException if the accessor or the stored values cast into the correct type.
        /// Any exception thrown by the accessor will be passed along.
        /// </summary>
        /// <returns>Current value of the property.</returns>
        public virtual TValue GetValue()
        {
            log.DebugFormat(CultureInfo.InvariantCulture,
                "PropertyObjectManager: GetValue, about to get T {0}",
                typeof(TValue));

            // Throws NullReferenceException, not InvalidOperationException, when no getter was
            // supplied.
            return GetAccessor();
        }

        /// <summary>
        /// Sets the value of this property as a primitive type.  You can also set by passing another 
        /// dynamic property or a PropertyObject manager.  This can throw InvalidOperationException 
        /// if the accessor is not set, or parameter cast fails.  Any other exceptions will be passed 
        /// along from the accessor.
        /// </summary>
        /// <param name="value">Primitive type to set property to.</param>
        public virtual void SetValue(TValue value)
        {
            log.DebugFormat(CultureInfo.InvariantCulture,
                "PropertyObjectManager: SetValue, about to Set T {0} value {1}",
                typeof(TValue), value);

            if (SetAccessor == null)
                throw new InvalidOperationException("SetAccessor not set, attempting to write to a readonly property");

            // The change notice is raised only after the setter returns; if the setter throws, no
            // notice is sent.
            SetAccessor(value);
            OnPropertyValueChanged(value);
        }

        /// <summary>
        /// Provide information about a typed PropertyObject.  This information includes value
        /// and enough data for a generic visualization of the value.
        /// </summary>
        /// <returns>A typed PropertyObject.</returns>
        public PropertyObject GetObject()
        {
            // Only Read and ReadWrite properties may be read here; each successful read takes a
            // new reference number and the local time.
            if (PropertyObjectAccessType.Read == PropertyObjectInfo.AccessType || PropertyObjectAccessType.ReadWrite == PropertyObjectInfo.AccessType)
                return new PropertyObject(PropertyObjectInfo, GetValue(), NextRef(), DateTime.Now);

            var message = string.Format(CultureInfo.InvariantCulture, "PropertyObjectManager.GetObject: Cannot read property '{0}', access type: {1}", PropertyObjectInfo.FullPath, PropertyObjectInfo.AccessType);

            log.Error(message);
            logConsole.Error(message);

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Excutes an object, if implemented. Probably only TVoid objects.
        /// </summary>
        /// <param name="timeout">A variable length timeout.</param>
        /// <returns>True if it finished, false if it timed out.</returns>
        public bool ExecuteObject(TimeSpan? timeout)
        {
            // The timeout is passed through unchanged, apart from a debug log; a manager without
            // an executor throws NullReferenceException.
            return ExecuteAccessor(ConvertTimeSpanFromObject(timeout));
        }

        public bool ExecuteObjectJSON(string timeout)
        {
            // A timeout string is parsed with the TimeSpan converter, for example "00:00:05" for
            // five seconds.
            return ExecuteAccessor(ConvertTimeSpanFromObject(timeout));
        }

        /// <summary>
        /// Sets the value of this property. This value is expected to be JSON and
        /// converted into a typed value for this property.  This can throw InvalidOperationException
        /// if the accessor is not set, or parameter cast fails.  Any other exceptions will be passed along
        /// from the accessor.
        /// </summary>
        /// <param name="value">JSON encoded value.</param>
        public void SetObjectJSON(string value)
        {
            SetValue((TValue)ConvertFromJSON(value));
        }

        /// <summary>
        /// Sets the value of this property. This value represents a parameter coming from JSON converted to an CLR object. 
        /// This will be converted to a typed value appropriate for this property.  This can throw InvalidOperationException
        /// if the accessor is not set, or parameter cast fails.  Any other exceptions will be passed along
        /// from the accessor.
        /// </summary>
        /// <param name="value">Converted parameter value.</param>
        public void SetObject(object value, ValueEncoding valueEncoding)
        {
            TValue toSet;

            // Json parses the string, None casts directly without conversion, and any other
            // encoding goes through ConvertFromObject.
            switch (valueEncoding)
            {
                case ValueEncoding.Json:
                    toSet = (TValue)ConvertFromJSON((string)value);
                    break;
                case ValueEncoding.None:
                    toSet = (TValue)value;
                    break;
                default:
                    toSet = (TValue)ConvertFromObject(value);
                    break;
            }
            SetValue(toSet);
        }


        public void SetCapability(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.ICapability capability)
        {
            // Changes the shared info object in place, then tells listeners the info changed.
            PropertyObjectInfo.Capability = capability;
            OnPropertyInfoChanged();
        }

        public Func<TValue> GetAccessor { get; protected set; }
        public Action<TValue> SetAccessor { get; protected set; }
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "is fine")]
        public Func<TimeSpan?, bool> ExecuteAccessor { get; protected set; }

        /// <summary>
        /// Raised when a property's value changes. This can happen from the accessor updating a value, 
        /// or from anywhere that Value is set inside TValue using app logic.
        /// </summary>
        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Called when Value changes.  This can be used from 
        /// an implementor to signal back to PropertyObjectManager that Value has
        /// changed.
        /// </summary>
        protected void OnPropertyValueChanged(object value)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyObjectChangedEventArgs(PropertyObjectInfo.FullPath, PropertyObjectChangeType.PropertyValueChanged, value));
        }

        private void OnPropertyInfoChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyObjectChangedEventArgs(PropertyObjectInfo.FullPath, PropertyObjectChangeType.PropertyInfoChanged, PropertyObjectInfo));
        }


        #region IDisposable Members

        ~PropertyObjectManager()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Clean up internal resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the object
            Dispose(true);

            // Suppress finalization of this disposed instance
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
