namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.Windows;
    using System.Xml;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    /// <summary>
    /// The JsonHelper allows for the Serializing and Deserialzing of DataObject Objects and Properties
    /// </summary>
    public static partial class JsonHelper
    {
        /// <summary>
        /// The settings.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateFormatString = "yyyy-MM-dd\\THH:mm:ss.fffK",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Formatting = Newtonsoft.Json.Formatting.Indented,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = KnownTypesBinder.Instance,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = new List<JsonConverter>
                         {
                             new JsonExceptionConverter(),
                             new PointConverter(),
                             new PropertyObjectCollectionConverter(),
                             new PropertyPathConverter(),
                             new TimeSpanConverter(),
                             new VectorConverter()
                         }
        };

        /// <summary>
        /// Gets the default instance of the <see cref="JsonSerializer"/> object based on the JsonHelper settings.
        /// </summary>
        public static JsonSerializer DefaultJsonSerializer
        {
            get
            {
                return JsonSerializer.CreateDefault(settings);
            }
        }

        /// <summary>
        /// Serialize the current object to Json.
        /// </summary>
        /// <param name="value">
        /// The object to Serialize.
        /// </param>
        /// <returns>
        /// The Json encoded value.
        /// </returns>
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        /// <summary>
        /// Serialize the current object to Json.
        /// </summary>
        /// <param name="value">
        /// The object to Serialize.
        /// </param>
        /// <param name="stream">
        /// The stream to receive the Json.
        /// </param>
        public static void ToJsonStream(this object value, Stream stream)
        {
            var serializer = DefaultJsonSerializer;
            using (var writer = new JsonTextWriter(new StreamWriter(stream)))
            {
                writer.Formatting = serializer.Formatting;
                serializer.Serialize(writer, value);
            }
        }

        /// <summary>
        /// Deserialize an object based on a form <see cref="Stream"/> of Json.
        /// </summary>
        /// <typeparam name="T">
        /// Deserialized object type.
        /// </typeparam>
        /// <param name="message">
        /// Message to Deserialize or convert.
        /// </param>
        /// <returns>
        /// An encoded object of <typeparamref name="T"/>.
        /// </returns>
        public static T FromJsonStream<T>(Stream message)
        {
            using (var reader = new StreamReader(message))
            {
                var serializer = DefaultJsonSerializer;
                return (T)serializer.Deserialize(reader, typeof(T));
            }
        }

        /// <summary>
        /// Deserialize an object based on a form <see cref="Stream"/> of Json.
        /// </summary>
        /// <param name="message">
        /// Message to Deserialize or convert.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// An encoded object of <paramref name="type"/> type.
        /// </returns>
        public static object FromJsonStream(Stream message, Type type)
        {
            using (var reader = new StreamReader(message))
            {
                var serializer = DefaultJsonSerializer;
                return serializer.Deserialize(reader, type);
            }
        }

        /// <summary>
        /// Deserialize an object based on a form <see cref="string"/> of Json.
        /// </summary>
        /// <typeparam name="T">
        /// Deserialized object type.
        /// </typeparam>
        /// <param name="message">
        /// Message to Deserialize or convert.
        /// </param>
        /// <returns>
        /// An encoded object of <typeparamref name="T"/> type.
        /// </returns>
        public static T FromJsonString<T>(string message)
        {
            return JsonConvert.DeserializeObject<T>(message, settings);
        }

        /// <summary>
        /// Deserialize an object based on a form <see cref="string"/> of Json.
        /// </summary>
        /// <param name="message">
        /// Message to Deserialize or convert.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// An encoded object of <paramref name="type"/> type.
        /// </returns>
        public static object FromJsonString(string message, Type type)
        {
            return JsonConvert.DeserializeObject(message, type, settings);
        }

        /// <summary>
        /// Convert a JSON object to a given type.
        /// </summary>
        /// <typeparam name="T">
        /// Type to convert to.
        /// </typeparam>
        /// <param name="obj">
        /// JSON object to convert.
        /// </param>
        /// <param name="result">
        /// Result of the conversion.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if convertion is successful, <see langword="false"/> otherwise.
        /// </returns>
        public static bool TryGetObject<T>(object obj, out T result)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", "An object must be provided");
            }

            var valueAsToken = obj as JObject;
            if (valueAsToken != null)
            {
                result = valueAsToken.ToObject<T>();
                return true;
            }

            if (typeof(T).IsEnum)
            {
                try
                {
                    result = (T)Enum.Parse(typeof(T), obj.ToString());
                    return true;
                }
                catch (ArgumentException)
                {
                    result = default(T);
                    return false;
                }
            }

            try
            {
                result = (T)Convert.ChangeType(obj, typeof(T), CultureInfo.CurrentCulture);
                return true;
            }
            catch
            {
            }

            result = default(T);
            return false;
        }

        /// <summary>
        /// Serialize/Deserialize <see cref="Exception"/> objects.
        /// </summary>
        internal partial class JsonExceptionConverter : JsonConverter
        {
            /// <summary>
            /// The log.
            /// </summary>
            private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// The stack trace string fi.
            /// </summary>
            private static readonly FieldInfo STACK_TRACE_STRING_FI = typeof(Exception).GetField("_stackTraceString", BindingFlags.NonPublic | BindingFlags.Instance);
            
            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object type to convert from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="Exception"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return typeof(Exception).IsAssignableFrom(objectType);
            }

            /// <summary>
            /// Read a JSON stream and convert it to an <see cref="Exception"/> object.
            /// </summary>
            /// <param name="reader">
            /// The JSON stream reader.
            /// </param>
            /// <param name="objectType">
            /// Object type to convert to (must be <see cref="Exception"/>).
            /// </param>
            /// <param name="existingValue">
            /// Ignored.
            /// </param>
            /// <param name="serializer">
            /// The serializer to write to.
            /// </param>
            /// <returns>
            /// <see langword="null"/> if the JSON stream cannot process, the converted <see cref="Exception"/> object otherwise.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="reader"/> is null</para>
            /// <para>- or -</para>
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "reader must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                if (reader.TokenType == JsonToken.StartObject)
                {
                    JObject item = JObject.Load(reader);
                    return TryCatch(() => Deserialize(item, 0), "Error deserializing Json object", item);
                }

                return null;
            }

            /// <summary>
            /// Convert and write an <see cref="Exception"/> object to JSON.
            /// </summary>
            /// <param name="writer">
            /// The JSON stream writer.
            /// </param>
            /// <param name="value">
            /// The value to convert.
            /// </param>
            /// <param name="serializer">
            /// The serializer to convert to.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="writer"/> is null</para>
            /// <para>-or-</para>
            /// <para><paramref name="value"/> is null</para>
            /// <para>-or-</para>
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (writer == null)
                {
                    throw new ArgumentNullException("writer", "A writer must be provided");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value", "An object must be provided");
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "A serializer must be provided");
                }

                var e = value as Exception;

                Type vt = value.GetType();
                writer.WriteStartObject();
                writer.WritePropertyName("ExceptionType");
                serializer.Serialize(writer, vt);

                writer.WritePropertyName("ClassName");
                serializer.Serialize(writer, vt.ToString());

                if (e == null)
                {
                    writer.WriteEndObject();
                    return;
                }

                writer.WritePropertyName("Message");
                serializer.Serialize(writer, e.Message);

                writer.WritePropertyName("Data");
                serializer.Serialize(writer, e.Data);

                writer.WritePropertyName("InnerException");
                serializer.Serialize(writer, e.InnerException);

                writer.WritePropertyName("HelpURL");
                serializer.Serialize(writer, e.HelpLink);

                writer.WritePropertyName("StackTrace");
                serializer.Serialize(writer, e.StackTrace);

                writer.WritePropertyName("HResult");
                serializer.Serialize(writer, e.HResult);

                writer.WritePropertyName("TargetSite");
                serializer.Serialize(writer, e.TargetSite);

                var fault = value as FaultException;
                if (fault != null)
                {
                    writer.WritePropertyName("Reason");
                    serializer.Serialize(writer, fault.Reason.Translations);

                    writer.WritePropertyName("Code");
                    serializer.Serialize(writer, fault.Code);

                    writer.WritePropertyName("FaultCodeName");
                    serializer.Serialize(writer, fault.Code.Name);

                    writer.WritePropertyName("Action");
                    serializer.Serialize(writer, fault.Action);

                    if (vt.IsGenericType)
                    {
                        var detail = vt.GetProperty("Detail").GetValue(fault);

                        writer.WritePropertyName("Detail");
                        serializer.Serialize(writer, detail);

                        writer.WritePropertyName("DetailType");
                        serializer.Serialize(writer, detail.GetType());
                    }
                }

                writer.WriteEndObject();
            }

            /// <summary>
            /// Set the <see cref="Exception"/> stack trace value.
            /// </summary>
            /// <param name="target">
            /// The <see cref="Exception"/> to replace stack trace into.
            /// </param>
            /// <param name="stack">
            /// The stack trace.
            /// </param>
            /// <returns>
            /// The resulting <see cref="Exception"/> with the replace <paramref name="stack"/> trace.
            /// </returns>
            private static Exception SetStackTrace(Exception target, string stack)
            {
                STACK_TRACE_STRING_FI.SetValue(target, stack);
                return target;
            }

            /// <summary>
            /// Try/Catch block for Functions
            /// </summary>
            /// <typeparam name="T">
            /// Generic Type
            /// </typeparam>
            /// <param name="func">
            /// Function Pointer
            /// </param>
            /// <param name="logOnCatchMessage">
            /// Log message
            /// </param>
            /// <param name="source">
            /// Log source
            /// </param>
            /// <returns>
            /// Result of Function
            /// </returns>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Capturing and logging, but preventing unhandled failure.")]
            private static T TryCatch<T>(Func<T> func, string logOnCatchMessage, object source)
            {
                try
                {
                    return func();
                }
                catch (Exception e)
                {
                    log.Error(logOnCatchMessage + ". From: " + (source != null ? source.ToString() : null), e);
                }

                return default(T);
            }
        }

        /// <summary>
        /// Converts a <see cref="Point"/> to and from JSON.
        /// </summary>
        internal class PointConverter : JsonConverter
        {
            /// <summary>
            /// Write the JSON conversion of a <see cref="Point"/> object.
            /// </summary>
            /// <param name="writer">
            /// The JSON stream writer.
            /// </param>
            /// <param name="value">
            /// Value to convert.
            /// </param>
            /// <param name="serializer">
            /// The serializer.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                var point = (Point)value;
                var obj = new JObject
                {
                    { "X", JToken.FromObject(point.X, serializer) },
                    { "Y", JToken.FromObject(point.Y, serializer) }
                };

                obj.WriteTo(writer);
            }

            /// <summary>
            /// Read and convert the JSON stream into a <see cref="Point"/> object.
            /// </summary>
            /// <param name="reader">
            /// The JSON stream reader.
            /// </param>
            /// <param name="objectType">
            /// Ignored.
            /// </param>
            /// <param name="existingValue">
            /// Ignored.
            /// </param>
            /// <param name="serializer">
            /// The serializer.
            /// </param>
            /// <returns>
            /// <see langword="null"/> if the JSON stream cannot process, the converted <see cref="Point"/> object otherwise.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="reader"/> is null</para>
            /// <para>- or -</para>
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "reader must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                if (reader.TokenType == JsonToken.StartObject)
                {
                    JObject item = JObject.Load(reader);
                    if ((item["X"] != null) && (item["Y"] != null))
                    {
                        double x = item["X"].Value<double>();
                        double y = item["Y"].Value<double>();
                        return new Point(x, y);
                    }
                }

                return null;
            }

            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object type to convert from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="Point"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Point);
            }
        }

        /// <summary>
        /// JSON Converter for PropertyObjectCollection
        /// </summary>
        internal class PropertyObjectCollectionConverter : JsonConverter
        {
            /// <summary>
            /// Writes the PropertyObjectCollection to JSON
            /// </summary>
            /// <param name="writer">
            /// The <see cref="JsonWriter"/>.
            /// </param>
            /// <param name="value">
            /// The value.
            /// </param>
            /// <param name="serializer">
            /// The <see cref="JsonSerializer"/>.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                var c = (PropertyObjectCollection)value;
                serializer.Serialize(writer, c.Collection);
            }

            /// <summary>
            /// Reads a PropertyObjectCollection from JSON
            /// </summary>
            /// <param name="reader">
            /// The <see cref="JsonReader"/>.
            /// </param>
            /// <param name="objectType">
            /// Type of the object.
            /// </param>
            /// <param name="existingValue">
            /// The existing value.
            /// </param>
            /// <param name="serializer">
            /// The <see cref="JsonSerializer"/>.
            /// </param>
            /// <returns>
            /// The <see cref="PropertyObjectCollection"/>.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="reader"/> is <see langword="null" />.
            /// or
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "reader must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                if (reader.TokenType == JsonToken.StartArray)
                {
                    var dto = serializer.Deserialize<PropertyObjectIdValuePair[]>(reader);
                    var res = new PropertyObjectCollection();
                    res.AddRange(dto);
                    return res;
                }

                return null;
            }

            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object Type to be converted from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="PropertyObjectCollection"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(PropertyObjectCollection);
            }
        }

        /// <summary>
        /// JSON Converter for Property Paths.
        /// </summary>
        internal class PropertyPathConverter : JsonConverter
        {
            /// <summary>
            /// Writes the Property Path to JSON.
            /// </summary>
            /// <param name="writer">
            /// The JSON stream writer.
            /// </param>
            /// <param name="value">
            /// The value to convert.
            /// </param>
            /// <param name="serializer">
            /// The serializer to convert to.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                PropertyBag.PropertyPath obj = (PropertyBag.PropertyPath)value; // Json converter class - cast is ok
                var p = obj.ToString();
                serializer.Serialize(writer, p);
            }

            /// <summary>
            /// Reads the Property Path from JSON
            /// </summary>
            /// <param name="reader">
            /// The JSON stream reader.
            /// </param>
            /// <param name="objectType">
            /// Type of the object.
            /// </param>
            /// <param name="existingValue">
            /// The existing value.
            /// </param>
            /// <param name="serializer">
            /// The serializer.
            /// </param>
            /// <returns>
            /// <see langword="null"/> if the JSON stream cannot process, the converted <see cref="PropertyBag.PropertyPath"/> object otherwise.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="reader"/> is <see langword="null" />.
            /// or
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "reader must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                return new PropertyBag.PropertyPath(serializer.Deserialize<string>(reader));
            }

            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object Type to be converted from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="PropertyBag.PropertyPath"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(PropertyBag.PropertyPath);
            }
        }

        /// <summary>
        /// JSON Converter for <see cref="TimeSpan"/> and <see cref="Nullable{TimeSpan}"/>.
        /// </summary>
        internal class TimeSpanConverter : JsonConverter
        {
            /// <summary>
            /// Writes the TimeSpan to JSON.
            /// </summary>
            /// <param name="writer">
            /// The <see cref="JsonWriter"/>.
            /// </param>
            /// <param name="value">
            /// The value.
            /// </param>
            /// <param name="serializer">
            /// The <see cref="JsonSerializer"/>.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "A serializer must be provided");
                }

                string v = XmlConvert.ToString((TimeSpan)value); // cast - nullable type check
                serializer.Serialize(writer, v);
            }

            /// <summary>
            ///  Reads the TimeSpan from JSON.
            /// </summary>
            /// <param name="reader">
            /// The <see cref="JsonReader"/>.
            /// </param>
            /// <param name="objectType">
            /// <see langword="Ignored"/>.
            /// </param>
            /// <param name="existingValue">
            /// <see langword="null"/>.
            /// </param>
            /// <param name="serializer">
            /// The <see cref="JsonSerializer"/>.
            /// </param>
            /// <returns>
            /// The <see cref="TimeSpan"/> value.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// The <paramref name="reader"/> is <see langword="null" />.
            /// or
            /// The <paramref name="serializer"/> is <see langword="null"/>.
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "A reader must be provided");
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "A serializer must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                return XmlConvert.ToTimeSpan(serializer.Deserialize<string>(reader));
            }

            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object Type to be converted from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="TimeSpan"/> or <see cref="Nullable{TimeSpan}"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
            }
        }

        /// <summary>
        /// Converts a <see cref="Vector"/> to and from JSON.
        /// </summary>
        internal class VectorConverter : JsonConverter
        {
            /// <summary>
            /// Write the JSON conversion of a <see cref="Vector"/> object.
            /// </summary>
            /// <param name="writer">
            /// The JSON stream writer.
            /// </param>
            /// <param name="value">
            /// Value to convert.
            /// </param>
            /// <param name="serializer">
            /// The serializer.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                var vector = (Vector)value;
                var obj = new JObject
                {
                    { "X", JToken.FromObject(vector.X, serializer) },
                    { "Y", JToken.FromObject(vector.Y, serializer) }
                };

                obj.WriteTo(writer);
            }

            /// <summary>
            /// Read and convert the JSON stream into a <see cref="Vector"/> object.
            /// </summary>
            /// <param name="reader">
            /// The JSON stream reader.
            /// </param>
            /// <param name="objectType">
            /// Ignored.
            /// </param>
            /// <param name="existingValue">
            /// Ignored.
            /// </param>
            /// <param name="serializer">
            /// The serializer.
            /// </param>
            /// <returns>
            /// <see langword="null"/> if the JSON stream cannot process, the converted <see cref="Vector"/> object otherwise.
            /// </returns>
            /// <exception cref="ArgumentNullException">
            /// <para><paramref name="reader"/> is null</para>
            /// <para>- or -</para>
            /// <para><paramref name="serializer"/> is null.</para>
            /// </exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader", "reader must be provided");
                }

                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                if (serializer == null)
                {
                    throw new ArgumentNullException("serializer", "serializer must be provided");
                }

                if (reader.TokenType == JsonToken.StartObject)
                {
                    JObject item = JObject.Load(reader);
                    if ((item["X"] != null) && (item["Y"] != null))
                    {
                        double x = item["X"].Value<double>();
                        double y = item["Y"].Value<double>();
                        return new Vector(x, y);
                    }
                }

                return null;
            }

            /// <summary>
            /// Can convert the <see cref="Type"/> of object to a <see cref="JsonConverter"/>.
            /// </summary>
            /// <param name="objectType">
            /// Object type to convert from.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if the object is a <see cref="Type"/> of <see cref="Vector"/>, <see langword="false"/> otherwise.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Vector);
            }
        }
    }
}
