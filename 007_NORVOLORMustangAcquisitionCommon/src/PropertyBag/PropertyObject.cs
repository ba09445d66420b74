namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json.Linq;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

    /// <summary>
    /// A property's value read at one moment, with its description, change reference and time.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyObject", Namespace = "http://vendor.example/saturn/common/propertybag")]
    public class PropertyObject : PropertyObjectInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObject"/> class for deserialization.
        /// </summary>
        protected PropertyObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObject"/> class.
        /// </summary>
        public PropertyObject(PropertyObjectInfo info, object value, long changeReference, DateTime timeStamp)
            : base(info)
        {
            Value = value;
            ChangeReference = changeReference;
            TimeStamp = timeStamp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObject"/> class for a value known only by its path.
        /// </summary>
        public PropertyObject(PropertyPath fullPath, object value, long changeReference, DateTime timeStamp)
            : base(fullPath, (string)fullPath, value == null ? null : value.GetType().ToString(), string.Empty, PropertyObjectAccessType.Read, PropertyObjectStorageType.Unknown, string.Empty)
        {
            Value = value;
            ChangeReference = changeReference;
            TimeStamp = timeStamp;
        }

        /// <summary>Gets the value.</summary>
        [DataMember]
        public object Value { get; private set; }

        /// <summary>Gets the reference that orders the reads and changes of values.</summary>
        [DataMember]
        public long ChangeReference { get; private set; }

        /// <summary>Gets the time the value was read.</summary>
        [DataMember]
        public DateTime TimeStamp { get; private set; }

        /// <summary>Gets the time since the value was read.</summary>
        public TimeSpan Age
        {
            get { return DateTime.UtcNow - TimeStamp.ToUniversalTime(); }
        }

        /// <summary>
        /// Gets the value as the given type, converting it where needed.
        /// </summary>
        /// <exception cref="InvalidCastException">The value cannot be converted.</exception>
        public T GetValue<T>()
        {
            var value = Value;
            if (value is T || (value == null && default(T) == null))
            {
                return (T)value;
            }

            try
            {
                var token = value as JToken;
                if (token != null)
                {
                    return token.ToObject<T>(JsonHelper.DefaultJsonSerializer);
                }

                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    return (T)(value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value));
                }

                if (value is string && !(typeof(IConvertible).IsAssignableFrom(type)))
                {
                    return JsonHelper.FromJsonString<T>((string)value);
                }

                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "The value of {0}, {1}, cannot be read as {2}", FullPath, value, typeof(T)), exception);
            }
        }

        /// <summary>
        /// Gets the value as the given type; false when it cannot be converted.
        /// </summary>
        public bool TryGetValue<T>(out T value)
        {
            try
            {
                value = GetValue<T>();
                return true;
            }
            catch (InvalidCastException)
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Gives a copy of this object under another path.
        /// </summary>
        public PropertyObject RenamePropertyId(PropertyPath fullPath)
        {
            return new PropertyObject(new PropertyObjectInfo(fullPath, this), Value, ChangeReference, TimeStamp);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[Path: {0}, Value: {1}, Ref: {2}]", FullPath, Value, ChangeReference);
        }
    }
}
