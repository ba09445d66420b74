/*
 * Converts WCF client operation calls to and from raw JSON HTTP messages with Json.NET. The
 * constructor records the operation, a base URI that ends in a slash, and a map from each request
 * parameter name to its index. SerializeRequest uses the operation's WebInvokeAttribute to put
 * parameters into the URI template's query or path variables. The remaining value becomes a JSON
 * or string body, and the result is a Raw message carrying the HTTP method. DeserializeReply reads
 * the raw reply body into memory and deserializes it to the operation's return type. If that
 * fails, it tries to read the same bytes as an ExceptionEnvelope or a serialized Exception and
 * throw it; otherwise it throws an InvalidOperationException that carries the JSON text.
 */
using System.Globalization;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.ServiceModel.Web;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using log4net;

    /// <summary>
    /// Provides a formatter to allow desrialization from the the Newtonsoft JSON format
    /// </summary>
    public class NewtonsoftJsonClientFormatter : IClientMessageFormatter
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static and shared by every formatter and by callers of Settings. Dates are written and
        /// read as ISO text with milliseconds and a zone suffix, and are normalised to UTC.
        /// TypeNameHandling.Auto reads and writes $type metadata only where the runtime type
        /// differs from the declared one, and KnownTypesBinder resolves those names. The Error
        /// callback logs failures and marks them handled.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateFormatString = "yyyy-MM-dd\\THH:mm:ss.fffK",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = KnownTypesBinder.Instance,
            Error = HandleDeserializationError,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            ConstructorHandling = Newtonsoft.Json.ConstructorHandling.AllowNonPublicDefaultConstructor
            ,
            Converters = new List<JsonConverter>()
                         {
                             new JsonHelper.JsonExceptionConverter(),
                             new JsonHelper.PointConverter(),
                             new JsonHelper.PropertyObjectCollectionConverter(),
                             new JsonHelper.PropertyPathConverter(),
                             new JsonHelper.TimeSpanConverter(),
                             new JsonHelper.VectorConverter()
                         }
        };

        /// <summary>
        /// Source of the request part names, the reply return type and the WebInvokeAttribute used
        /// on every call.
        /// </summary>
        private OperationDescription operation;
        /// <summary>
        /// Maps each request body part name to its position in the parameters array that
        /// SerializeRequest receives, e.g. parts "id", "item" give {id: 0, item: 1}.
        /// </summary>
        private Dictionary<string, int> parameterNames;
        /// <summary>
        /// Always ends in "/" so the template path is bound after the last base segment.
        /// </summary>
        private Uri baseUri;

        /// <summary>
        /// Initializes a new instance of the NewtonsoftJsonClientFormatter class
        /// </summary>
        /// <param name="operation">Operation to create formatter for</param>
        /// <param name="endpoint">Service endpoint</param>
        public NewtonsoftJsonClientFormatter(OperationDescription operation,
                                             ServiceEndpoint endpoint)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation", "operation must be provided");
            }

            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint", "endpoint must be provided");
            }

            this.operation = operation;
            string baseUriString = endpoint.Address.Uri.ToString();
            if (!baseUriString.EndsWith("/", StringComparison.CurrentCulture))
            {
                baseUriString += "/";
            }

            this.baseUri = new Uri(baseUriString);

            // A failure here is only logged. If Messages[0] cannot be read, parameterNames stays
            // null; a duplicate part name leaves it partly filled.
            try
            {
                // Messages[0] is the request message, and its parts are in parameter order, so the
                // loop index matches the parameters array.
                int rqstParameterCount = operation.Messages[0].Body.Parts.Count;
                this.parameterNames = new Dictionary<string, int>();
                for (int i = 0; i < rqstParameterCount; i++)
                {
                    this.parameterNames.Add(operation.Messages[0].Body.Parts[i].Name, i);
                }
            }
            catch (Exception e)
            {
                log.DebugFormat("NewtonsoftJsonClientFormatter {0} {1}", e, e.Message);
            }
        }

        /// <summary>
        /// Gets Newtonsoft Json formatter settings
        /// </summary>
        public static JsonSerializerSettings Settings
        {
            get
            {
                return settings;
            }
        }

        /// <summary>
        /// Deserializes a message from the Newtonsoft JSON format
        /// </summary>
        /// <param name="message">Message to deserialize.</param>
        /// <param name="parameters">Parameters to deserialize</param>
        /// <returns>Deserialized type</returns>
        public object DeserializeReply(Message message, object[] parameters)
        {
            log.Debug("NewtonsoftJsonClientFormatter.DeserializeReply");
            if (message == null)
            {
                throw new ArgumentNullException("message", "message must be provided");
            }

            Type resultType;

            try
            {
                // Messages[1] holds the reply description. An operation without one fails here and
                // is reported as an unknown message.
                resultType = operation.Messages[1].Body.ReturnValue.Type;
                log.DebugFormat("NewtonsoftJsonClientFormatter.DeserializeReply: type {0}", resultType);

                }
            catch (Exception e)
            {
                throw new InvalidOperationException("Unknown message received", e);
            }

            // An empty reply to a void operation needs no body format check and no parsing.
            if (message.IsEmpty && resultType == typeof(void))
            {
                return null;
            }

            object bodyFormatProperty;
            // The reply must be marked Raw so that RawBody can read its bytes. A missing property
            // or any other format stops here with a hint about the binding's content type mapper.
            if (!message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name,
                                               out bodyFormatProperty) ||
               (bodyFormatProperty as WebBodyFormatMessageProperty).Format !=
               WebContentFormat.Raw)
            {
                throw new InvalidOperationException(
                    "Incoming messages must have a body format of Raw. Is a ContentTypeMapper set on the WebHttpBinding?");
            }

            // Makes JSON members that have no matching property count as errors. The change is
            // made on the static settings object, so it stays in effect for every later use of
            // Settings and every formatter.
            settings.MissingMemberHandling = MissingMemberHandling.Error;
            JsonSerializer serializer = JsonSerializer.CreateDefault(settings);

            // The whole body is copied into a byte array so the MemoryStream can be rewound. Each
            // helper below sets the position back to 0 and reads the same JSON again.
            byte[] bytes = RawBody.Read(message);
            MemoryStream memoryStream = new MemoryStream(bytes);

            using (var sr = new StreamReader(memoryStream))
            {
                // Check for void return type
                if (resultType == typeof(void))
                {
                    // The text is read only for logging; the position is reset afterwards for the
                    // checks that follow.
                    string content = sr.ReadToEnd();
                    sr.BaseStream.Position = 0;
                    log.DebugFormat("NewtonsoftJsonClientFormatter.DeserializeReply: result {0}", content);
                    // An empty body for a void operation is a normal reply.
                    if (bytes.Length == 0)
                    {
                        return null;
                    }

                    // No return, throw any applicable exceptions
                    DeserializeAndThrowExceptionEnvelope(serializer, sr);
                    DeserializeAndThrowException(serializer, sr);
                }

                try
                {
                    // Normal path: the body is deserialized to the declared return type with the
                    // shared settings.
                    object result = serializer.Deserialize(sr, resultType);
                    log.DebugFormat("NewtonsoftJsonClientFormatter.DeserializeReply: result {0}", result);
                    return result;
                }
                catch (JsonReaderException e)
                {
                    // A body that is not valid JSON for the return type may be an error reply, so
                    // the envelope form is tried before the plain Exception form.
                    DeserializeAndThrowExceptionEnvelope(serializer, sr);
                    DeserializeAndThrowException(serializer, sr);
                    throw WrapStreamContentInInvalidOperationException(sr, e);
                }
                catch (JsonSerializationException e)
                {
                    // Same fallback order as for reader errors; when both attempts return without
                    // throwing, the raw JSON is attached to the thrown exception.
                    DeserializeAndThrowExceptionEnvelope(serializer, sr);
                    DeserializeAndThrowException(serializer, sr);
                    throw WrapStreamContentInInvalidOperationException(sr, e);
                }
                catch (Exception e)
                {
                    // Any other failure skips the exception fallbacks and goes straight to the
                    // wrapped exception with the body text.
                    throw WrapStreamContentInInvalidOperationException(sr, e);
                }
            }
        }

        /// <summary>
        /// Wrapper for trying to deserialize an exception from the stream
        /// </summary>
        /// <param name="serializer">JSON.NET serializer instance</param>
        /// <param name="sr">Underlying stream reader</param>
        private static void DeserializeAndThrowException(JsonSerializer serializer, StreamReader sr)
        {
            // Deserializing without a target type yields an Exception only when the JSON's $type
            // metadata names an exception type that the binder accepts. Any other result, or any
            // parse failure, returns quietly so the caller can go on to its next fallback.
            Exception exp = null;
            try
            {
                sr.BaseStream.Position = 0;
                JsonReader reader = new JsonTextReader(sr);
                exp = serializer.Deserialize(reader) as Exception;
            }
            catch
            {
            }

            if (exp != null)
            {
                log.DebugFormat("NewtonsoftJsonClientFormatter.DeserializeAndThrowException: exception {0} {1} {2}",
                                      exp.GetType(),
                                      exp.Message,
                                      exp.InnerException);
                // Rethrows the deserialized instance itself, so the stack trace starts here.
                throw exp;
            }
        }

        /// <summary>
        /// Wrapper for trying to deserialize an exception from the stream
        /// </summary>
        /// <param name="serializer">JSON.NET serializer instance</param>
        /// <param name="sr">Underlying stream reader</param>
        private static void DeserializeAndThrowExceptionEnvelope(JsonSerializer serializer, StreamReader sr)
        {
            // Any failure to read an envelope is swallowed, and the caller goes on to its next
            // fallback.
            ExceptionEnvelope exp = null;
            try
            {
                sr.BaseStream.Position = 0;
                exp = serializer.Deserialize(sr, typeof(ExceptionEnvelope)) as ExceptionEnvelope;
            }
            catch
            {
            }

            // Only a non-null result is checked before Throw is called; none of the envelope's
            // fields are examined.
            if (exp != null)
            {
                System.Console.WriteLine("JsonReaderException exp != null");
                log.DebugFormat(CultureInfo.InvariantCulture, "NewtonsoftJsonClientFormatter.DeserializeReply: exception {0} {1} {2} {3}", 
                    exp.ExceptionType, exp.Detail, exp.Message,exp.InnerException);
                exp.Throw();
            }
        }

        /// <summary>
        /// Json.NET raises this callback for every deserialization error. Marking the error handled
        /// makes the serializer skip the failing item and continue instead of throwing, so this
        /// warning is the only trace of it.
        /// </summary>
        private static void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            string currentError = errorArgs.ErrorContext.Error.Message;
            log.WarnFormat("NewtonsoftJsonClientFormatter deserialization error: {0}", currentError);
            // only log this error once
            errorArgs.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Private method to wrap the stream to be deserialized into an exception
        /// </summary>
        /// <param name="sr">Stream containing the message we're trying to deserialize</param>
        /// <param name="originalException">original exception thrown by JsonSerializer.Deserialize</param>
        /// <returns>exception containing the json used in the deserializer</returns>
        private static Exception WrapStreamContentInInvalidOperationException(StreamReader sr, Exception originalException)
        {
            // Rewinds and reads the entire body so the exception's Data["json"] holds the exact
            // text that failed, whatever earlier reads consumed.
            sr.BaseStream.Position = 0;
            string jsonString = sr.ReadToEnd();
            Exception exception = new InvalidOperationException("Unknown message received", originalException);
            exception.Data["json"] = jsonString;
            return exception;
        }

        /// <summary>
        /// Serializes a request body to UTF-8 bytes without a byte order mark, using
        /// JsonHelper.DefaultJsonSerializer rather than the settings above.
        /// </summary>
        private static byte[] BodyObjectToJsonByteArray(object body)
        {
            byte[] byteContents;
            var serializer = JsonHelper.DefaultJsonSerializer;

            MemoryStream ms = null;
            StreamWriter sw = null;
            JsonWriter writer = null;
            try
            {
                ms = new MemoryStream();
                sw = new StreamWriter(ms, new System.Text.UTF8Encoding(false));
                writer = new JsonTextWriter(sw);

                writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                serializer.Serialize(sw, body);

                // Both writers are flushed before ToArray so that no buffered characters are
                // missing from the returned bytes.
                writer.Flush();
                sw.Flush();

                byteContents = ms.ToArray();
            }
            finally
            {
                // dispose as much as we can
                if (writer != null)
                {
                    // Closing the JSON writer also closes the StreamWriter and MemoryStream
                    // beneath it, so the other branches dispose only the innermost object that was
                    // created.
                    writer.Close();
                    writer = null;
                    ms = null;
                    sw = null; // disposing writer also disposes underlying streams if constructed with them
                }
                else
                {
                    if (sw != null)
                    {
                        sw.Dispose();
                        sw = null;
                        ms = null;
                    }
                    else
                    {
                        if (ms != null)
                        {
                            ms.Dispose();
                            ms = null;
                        }
                    }
                }
            }

            return byteContents;
        }

        /// <summary>
        /// Serializes a message into the Newtonsoft JSON format
        /// </summary>
        /// <param name="messageVersion">
        /// Version of SOAP being used
        /// </param>
        /// <param name="parameters">
        /// Parameters to serialize
        /// </param>
        /// <returns>
        /// Serialized message
        /// </returns>
        public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
        {
            /*
             * What we do here:
             *
             * 1. Map operation parameter names to parameters
             * 2. Determine Http Method via WebInvokeAttribute
             * 3. Search where the parameter goes in the Uri Template via WebInvokeAttribute.UriTemplate.PathSegmentVariableNames and UriTemplate.QueryValueVariableNames
             * 4. If one of the above contained the parameter, put it in a NameValueCollection, else serialize the parameter into JSON
             * 5. Bind the UriTemplate with the NameValueCollection from 4.
             * 6. If Http Method is GET, create Message with just the Url & Raw body, suppress the entity body in HttpRequestMessageProperty
             * 7. If Http Method is NOT GET, create Message with Url & Raw body, add content type in HttpRequestMessageProperty
             */
            if (parameters == null)
            {
                // The parameters array is indexed through parameterNames, so it must be present
                // even when the operation has no parameters.
                throw new ArgumentNullException("parameters", "parameters must be provided");
            }

            // Stays empty when no body value is found; GET requests are sent with this empty body.
            byte[] byteContents = new byte[0];
            // The HTTP method and the URI template both come from the WebInvokeAttribute attached
            // to the operation.
            var operationAttribute = operation.Behaviors[typeof(WebInvokeAttribute)] as WebInvokeAttribute;
            var uriTemplate = new System.UriTemplate(operationAttribute.UriTemplate);

            // | UriTemplate\Parameter | IsParamInPath | !IsParamInPath |
            // |-----------------------|---------------|----------------|
            // | Parameter in template | OK            | OK but client bug|
            // | Not In Template       | undefined     | OK but cost perf |
if (log.IsDebugEnabled) {
            log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: number of QueryValueVariableNames is {0}", uriTemplate.QueryValueVariableNames.Count);
                foreach (string item in uriTemplate.QueryValueVariableNames)
                {
                    log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: QueryValueVariableNames item {0}", item);
                }
            log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: number of PathSegmentVariableNames is {0}", uriTemplate.PathSegmentVariableNames.Count);
                foreach (string item in uriTemplate.PathSegmentVariableNames)
                {
                    log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: PathSegmentVariableNames item {0}", item);
                }
}

            // Collects the query and path values that BindByName substitutes into the template.
            var uriTemplateParameters = new NameValueCollection(this.parameterNames.Count);
            object bodyValue = null;

            // Simple idea, see what goes in query, else is body ;-)
            foreach (var pair in parameterNames)
            {
                log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: QueryValue item.Key {0}", pair.Key);
                // The parameter name is upper-cased with the invariant culture before the lookup,
                // so template variables are matched only in that form.
                if (uriTemplate.QueryValueVariableNames.Contains(pair.Key.ToUpper(CultureInfo.InvariantCulture)))
                {
                    // Query values are bound from ToString, so their text follows the value type's
                    // default formatting; a null parameter is passed as a null value.
                    uriTemplateParameters.Add(pair.Key, parameters[pair.Value] == null ? null : parameters[pair.Value].ToString());
                }
                else
                {
                    log.Debug("NewtonsoftJsonClientFormatter.SerializeRequest: OOps - QueryValue Skipped");
                    // Every parameter that is not a query variable is assigned here, so after this
                    // loop bodyValue holds the last such parameter in dictionary order.
                    bodyValue = parameters[pair.Value];

                }
            }

            foreach (var pair in parameterNames)
            {
                log.DebugFormat("NewtonsoftJsonClientFormatter.SerializeRequest: PathSegment item.Key {0}", pair.Key);
                if (uriTemplate.PathSegmentVariableNames.Contains(pair.Key.ToUpper(CultureInfo.InvariantCulture)))
                {
                    // Path variables are bound from ToString, so a null parameter in a path
                    // position throws a NullReferenceException here.
                    uriTemplateParameters.Add(pair.Key, parameters[pair.Value].ToString());
                }
                else if (!uriTemplate.QueryValueVariableNames.Contains(pair.Key.ToUpper(CultureInfo.InvariantCulture)))
                {
                    log.Debug("NewtonsoftJsonClientFormatter.SerializeRequest: OOps - PathSegment Skipped");
                    // Only a parameter in neither the path list nor the query list replaces
                    // bodyValue here; if several qualify, the last one wins.
                    bodyValue = parameters[pair.Value];
                }
            }

            if (bodyValue != null)
            {
                // A Message passed as a parameter is sent as its string body encoded in UTF-8, not
                // serialized as JSON.
                Message message = bodyValue as Message;
                if (message != null)
                {
                    String s = message.GetBody<String>();
                    byteContents = System.Text.Encoding.UTF8.GetBytes(s);
                }
                else
                {
                    byteContents = BodyObjectToJsonByteArray(bodyValue);
                }

            }

            // Produces the absolute request URI by filling the template variables relative to the
            // slash-terminated base.
            var serializedUri = uriTemplate.BindByName(baseUri, uriTemplateParameters);

            HttpRequestMessageProperty requestProperty = new HttpRequestMessageProperty { Method = operationAttribute.Method };
            Message message2;
            // Content type and length is optional, unsure...
            if (operationAttribute.Method == "GET")
            {

                message2 = RawBody.Create(messageVersion, serializedUri.AbsoluteUri, byteContents);
                // For GET, SuppressEntityBody stops the body from being sent even if one was
                // built.
                requestProperty.SuppressEntityBody = true;
            }
            else
            {
                requestProperty.SuppressEntityBody = false;
                // Requests other than GET declare a UTF-8 JSON body.
                requestProperty.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                message2 = RawBody.Create(messageVersion, serializedUri.AbsoluteUri, byteContents);
            }

            // The To header is set to the bound URI so the request goes to the filled-in address,
            // not to the bare endpoint address.
            message2.Headers.To = new Uri(serializedUri.AbsoluteUri);
            // Marks the body as Raw, the same format DeserializeReply requires on replies, and
            // attaches the HTTP method and headers.
            message2.Properties.Add(WebBodyFormatMessageProperty.Name,
                                     new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            message2.Properties.Add(HttpRequestMessageProperty.Name,
                                     requestProperty);

            return message2;
        }
    }
}
