using Newtonsoft.Json;
using System;
using System.IO;
using System.Messaging;
using System.Runtime.CompilerServices;
using System.Text;

namespace NORVOLOR.Mustang.PubSub
{
    /// <summary>
    /// Provides a <see cref="IMessageFormatter"/> to serialize and de-serialize objects using JSON
    /// </summary>
    /// <typeparam name="TDataType">The type of object being serialized and de-serialized</typeparam>
    public class JsonMessageFormatter<TDataType> : IMessageFormatter, ICloneable
    {
        private readonly Encoding encoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonMessageFormatter{TDataType}"/> class.
        /// </summary>
        public JsonMessageFormatter()
        {
            this.encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Determines whether this formatter can read from a given <see cref="Message"/> object
        /// </summary>
        /// <param name="message"><see cref="Message"/> object to inspect to see whether it can be read with this instance</param>
        /// <returns><see langword="true"/> if the <see cref="Message"/> can be read from; otherwise <see langword="false"/></returns>
        public bool CanRead(Message message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            Stream stream = message.BodyStream;
            // An empty or unreadable body reports false. Reading Length needs a seekable stream.
            return (stream != null) && stream.CanRead && (stream.Length > 0);
        }

        /// <summary>
        /// Creates a new <see cref="JsonMessageFormatter{TDataType}"/> instance
        /// </summary>
        /// <returns>A new <see cref="JsonMessageFormatter{TDataType}"/></returns>
        public object Clone()
        {
            return new JsonMessageFormatter<TDataType>();
        }

        /// <summary>
        /// Reads the contents from a given <see cref="Message"/> and creates a new <typeparamref name="TDataType"/>
        /// </summary>
        /// <param name="message"><see cref="Message"/> to read the contents from</param>
        /// <returns>A new <typeparamref name="TDataType"/> instance containing the result</returns>
        public object Read(Message message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            object o;
            // Disposing the reader also closes message.BodyStream, so a body is read once per
            // message.
            using (StreamReader sr = new StreamReader(message.BodyStream, this.encoding))
            {
                string jsonString = sr.ReadToEnd();

                // The "$type" names written by Write are not used here; the target is always
                // TDataType. That is why receivers use a concrete TopicSample type rather than an
                // interface.
                var s = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None,
                    TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full,
                };
                o = JsonConvert.DeserializeObject<TDataType>(jsonString, s);
            }

            return o;
        }

        /// <summary>
        /// Writes a given <typeparamref name="TDataType" /> instance to a <see cref="Message" />
        /// </summary>
        /// <param name="message"><see cref="Message" /> to convert the object to</param>
        /// <param name="obj"><typeparamref name="TDataType" /> instance to write to the message</param>
        public void Write(Message message, object obj)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // A null obj fails this test too, so null is never written.
            if (!(obj is TDataType))
            {
                throw new ArgumentException(FormattableString.Invariant($"Expected object of type {typeof(TDataType).FullName}."), "obj");
            }

            // Every object gets a "$type" entry with its full assembly name. Read does not use it.
            var s = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full
            };
            string json = JsonConvert.SerializeObject(obj, s);
            message.BodyStream = new MemoryStream(this.encoding.GetBytes(json));
        }
    }
}
