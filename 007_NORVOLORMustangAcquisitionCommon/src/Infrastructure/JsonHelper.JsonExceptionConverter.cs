/*
 * Turns a JSON object back into an exception. Deserialize resolves the exception type, rebuilds
 * any inner exception by calling itself one level deeper, and then makes the object either through
 * CreateFault, for WCF fault types, or through Create, for all other types. ReadType resolves both
 * the exception type and a fault's detail type. The data entries, help link and stack trace are
 * applied last, to whichever object was made.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The reading half of the exception converter.
    /// </summary>
    public static partial class JsonHelper
    {
        /// <summary>
        /// Rebuilds exceptions written by WriteJson.
        /// </summary>
        internal partial class JsonExceptionConverter
        {
            /// <summary>
            /// Inner exceptions deeper than this are dropped.
            /// </summary>
            private const int MaxDepth = 16;

            /// <summary>
            /// Rebuilds an exception of the written type, with its message, inner exception, data,
            /// help link and stack trace; a fault also gets its reason, code, action and detail.
            /// A type that cannot be loaded or made becomes an <see cref="Exception"/>.
            /// </summary>
            private static Exception Deserialize(JObject item, int depth)
            {
                // ClassName is consulted only when ExceptionType is absent, not a string, empty,
                // or names a type that cannot be loaded.
                var type = ReadType(item["ExceptionType"]) ?? ReadType(item["ClassName"]);
                // A loadable type that is not an exception, such as System.String, is replaced so
                // that the casts in Create and CreateFault hold.
                if (type == null || !typeof(Exception).IsAssignableFrom(type))
                {
                    type = typeof(Exception);
                }

                var message = (string)item["Message"];
                var innerItem = item["InnerException"] as JObject;
                // Called at depth 15, the inner object is rebuilt at depth 16, and that object's
                // own inner object is dropped.
                var inner = innerItem != null && depth < MaxDepth ? Deserialize(innerItem, depth + 1) : null;

                // A fault is built without the rebuilt inner exception.
                var exception = typeof(FaultException).IsAssignableFrom(type) ? CreateFault(type, item, message) : Create(type, message, inner);

                var data = item["Data"] as JObject;
                if (data != null)
                {
                    foreach (var entry in data.Properties())
                    {
                        var value = entry.Value as JValue;
                        // Scalar JSON values keep their CLR value (string, long, double, bool,
                        // null), while nested objects and arrays are stored as their JSON text.
                        exception.Data[entry.Name] = value != null ? value.Value : entry.Value.ToString();
                    }
                }

                exception.HelpLink = (string)item["HelpURL"];
                var stackTrace = (string)item["StackTrace"];
                return stackTrace == null ? exception : SetStackTrace(exception, stackTrace);
            }

            private static Type ReadType(JToken token)
            {
                var name = token == null || token.Type != JTokenType.String ? null : (string)token;
                // With throwOnError false, an unknown name yields null instead of throwing.
                return string.IsNullOrEmpty(name) ? null : Type.GetType(name, false);
            }

            private static Exception Create(Type type, string message, Exception inner)
            {
                // The two-argument constructor is tried only when there is an inner exception. A
                // type with neither constructor becomes a plain Exception, which loses the written
                // type.
                if (inner != null && type.GetConstructor(new[] { typeof(string), typeof(Exception) }) != null)
                {
                    return (Exception)Activator.CreateInstance(type, message, inner);
                }

                if (type.GetConstructor(new[] { typeof(string) }) != null)
                {
                    return (Exception)Activator.CreateInstance(type, message);
                }

                return inner == null ? new Exception(message) : new Exception(message, inner);
            }

            private static Exception CreateFault(Type type, JObject item, string message)
            {
                var translations = item["Reason"] as JArray;
                // An absent or empty Reason array falls back to a single reason made from the
                // message, or an empty string.
                var reason = translations == null || translations.Count == 0
                    ? new FaultReason(message ?? string.Empty)
                    : new FaultReason(translations.Select(t => new FaultReasonText((string)t["Text"], (string)t["XmlLang"])));
                var codeName = (string)item["FaultCodeName"];
                // A missing code name defaults to "Sender".
                var code = string.IsNullOrEmpty(codeName) ? new FaultCode("Sender") : new FaultCode(codeName);
                var action = (string)item["Action"];

                var detailType = ReadType(item["DetailType"]);
                if (type.IsGenericType && detailType != null)
                {
                    var detail = item["Detail"].ToObject(detailType, DefaultJsonSerializer);
                    // This expects a FaultException<T>-style constructor taking (detail, reason,
                    // code, action).
                    return (Exception)Activator.CreateInstance(type, detail, reason, code, action);
                }

                // This uses the (FaultReason, FaultCode, string action) constructor.
                return (Exception)Activator.CreateInstance(type, reason, code, action);
            }
        }
    }
}
