namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    using System;
    using System.IO;
    using System.Net;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.ServiceModel.Web;
    using System.Text;
    using Newtonsoft.Json;

    /// <summary>
    /// The service side of <see cref="NewtonsoftJsonClientFormatter"/>: binds the operation's
    /// parameters from its URI template and its raw body, and writes the reply as JSON.
    /// </summary>
    public class NewtonsoftJsonDispatchFormatter : IDispatchMessageFormatter
    {
        private readonly OperationDescription operation;
        private readonly Uri baseUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewtonsoftJsonDispatchFormatter"/> class.
        /// </summary>
        public NewtonsoftJsonDispatchFormatter(OperationDescription operation, ServiceEndpoint endpoint)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }

            this.operation = operation;
            var baseUriString = endpoint.Address.Uri.ToString();
            this.baseUri = new Uri(baseUriString.EndsWith("/", StringComparison.Ordinal) ? baseUriString : baseUriString + "/");
        }

        /// <summary>
        /// Fills the parameters: those named in the URI template get their text, a string or
        /// object parameter outside it gets the body text, any other one the body read as JSON.
        /// </summary>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            var webInvoke = (WebInvokeAttribute)operation.Behaviors[typeof(WebInvokeAttribute)];
            var match = new UriTemplate(webInvoke.UriTemplate).Match(baseUri, message.Headers.To ?? message.Properties.Via);
            string body = null;
            var parts = operation.Messages[0].Body.Parts;
            for (var i = 0; i < parts.Count; i++)
            {
                var bound = match == null ? null : match.BoundVariables[parts[i].Name];
                if (bound != null)
                {
                    parameters[i] = bound;
                    continue;
                }

                body = body ?? ReadBody(message);
                var type = parts[i].Type;
                parameters[i] = type == typeof(string) || type == typeof(object) || body.Length == 0
                    ? body
                    : JsonConvert.DeserializeObject(body, type, NewtonsoftJsonClientFormatter.Settings);
            }
        }

        /// <summary>
        /// Writes the result as JSON in a raw body.
        /// </summary>
        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            byte[] content;
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    JsonHelper.DefaultJsonSerializer.Serialize(writer, result);
                }

                content = stream.ToArray();
            }

            var reply = RawBody.Create(messageVersion, null, content);
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            var response = new HttpResponseMessageProperty();
            response.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            reply.Properties.Add(HttpResponseMessageProperty.Name, response);
            return reply;
        }

        private static string ReadBody(Message message)
        {
            return message.IsEmpty ? string.Empty : Encoding.UTF8.GetString(RawBody.Read(message));
        }
    }
}
