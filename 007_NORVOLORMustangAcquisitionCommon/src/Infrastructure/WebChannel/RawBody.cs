namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    using System;
    using System.IO;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Reads and makes messages with a raw body. The .NET web encoder carries a raw body as a
    /// "Binary" element (<see cref="RawBodyWriter"/>); Mono's keeps it as the stream of a message
    /// type of its own, which is the only raw message its encoder writes.
    /// </summary>
    internal static class RawBody
    {
        private static readonly Type MonoRawMessage = Type.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage, System.ServiceModel.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false);

        /// <summary>
        /// Gets the bytes of a raw body.
        /// </summary>
        public static byte[] Read(Message message)
        {
            if (MonoRawMessage != null && MonoRawMessage.IsInstanceOfType(message))
            {
                var stream = (Stream)MonoRawMessage.GetProperty("Stream").GetValue(message, null);
                using (var content = new MemoryStream())
                {
                    if (stream != null)
                    {
                        stream.CopyTo(content);
                    }

                    return content.ToArray();
                }
            }

            var reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement("Binary");
            return reader.ReadContentAsBase64();
        }

        /// <summary>
        /// Makes a message with the given raw body.
        /// </summary>
        public static Message Create(MessageVersion messageVersion, string action, byte[] content)
        {
            if (MonoRawMessage != null)
            {
                return (Message)Activator.CreateInstance(MonoRawMessage, new MemoryStream(content));
            }

            return Message.CreateMessage(messageVersion, action, new RawBodyWriter(content));
        }
    }
}
