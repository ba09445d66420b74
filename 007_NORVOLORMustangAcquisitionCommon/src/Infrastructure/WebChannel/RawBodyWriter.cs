/*
 * Wraps raw bytes as a WCF message body, written as base64 text inside a single Binary element.
 */
using System;
using System.Xml;
using System.ServiceModel.Channels;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    public class RawBodyWriter : BodyWriter
    {
        private byte[] content;

        /// <summary>
        /// Passing true marks the body as buffered, so it may be written more than once; the array
        /// reference is kept, not copied.
        /// </summary>
        public RawBodyWriter(byte[] content)
            : base(true)
        {
            this.content = content;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer", "A writer must be provided");

            writer.WriteStartElement("Binary");
            writer.WriteBase64(content, 0, content.Length);
            writer.WriteEndElement();
        }
    }
}
