using NORVOLOR.Mustang.Notification.Interfaces;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
    /// <summary>The exceptions that should be bubbled up to customer.</summary>
    [Serializable]
    public sealed class DisplayStringException : Exception, ISerializable
    {
        /// <summary>Initializes a new instance of the <see cref="DisplayStringException"/> class.</summary>
        public DisplayStringException()
        {
        }

        /// <summary>
        /// Deserialization constructor; it must mirror GetObjectData, reading the "displayString"
        /// key that method writes.
        /// </summary>
        private DisplayStringException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The display string travels as data-contract XML bytes under the "displayString" key
            // rather than as an object graph.
            var resourceBytes = info.GetValue("displayString", typeof(byte[])) as byte[];
            var displayStringSerializer = new DataContractSerializer(typeof(DisplayString));

            using (var resourceBytesStream = new MemoryStream(resourceBytes))
            {
                // The "as" cast yields null rather than throwing if the XML holds another type.
                DisplayString = displayStringSerializer.ReadObject(resourceBytesStream) as DisplayString;
            }
        }

        /// <summary>Initializes a new instance of the <see cref="DisplayStringException"/> class.</summary>
        /// <param name="displayString">Contains the resource information.</param>
        public DisplayStringException(DisplayString displayString)
        {
            DisplayString = displayString;
        }

        /// <summary>Initializes a new instance of the <see cref="DisplayStringException"/> class.</summary>
        /// <param name="name">The resource id.</param>
        public DisplayStringException(Expression<Func<string>> name)
        {
            // Builds the display string from an expression naming the resource.
            DisplayString = new DisplayString(name);
        }

        /// <summary>Initializes a new instance of the <see cref="DisplayStringException"/> class.</summary>
        /// <param name="displayString">Contains the resource information.</param>
        /// <param name="innerException">Inner exception being thrown.</param>
        public DisplayStringException(DisplayString displayString, Exception innerException) : base(null, innerException)
        {
            DisplayString = displayString;
        }

        /// <summary>Initializes a new instance of the <see cref="DisplayStringException"/> class.</summary>
        /// <param name="name">The resource id.</param>
        /// <param name="innerException">Inner exception being thrown.</param>
        public DisplayStringException(Expression<Func<string>> name, Exception innerException)
            : base(null, innerException)
        {
            DisplayString = new DisplayString(name);
        }

        /// <summary>Gets the display string.</summary>
        public DisplayString DisplayString { get; private set; }


        /// <summary>Gets the obejct data.</summary>
        /// <param name="info">Contains resource information.</param>
        /// <param name="context">The context.</param>
        /// <inheritdoc cref="ISerializable.GetObjectData(SerializationInfo, StreamingContext)" />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Serialize DisplayString
            using (var displayStringMemoryStream = new MemoryStream())
            {
                var displayStringSerializer = new DataContractSerializer(typeof(DisplayString));

                displayStringSerializer.WriteObject(displayStringMemoryStream, DisplayString);
                // MemoryStream.ToArray still returns the written bytes after Close, so the buffer
                // is read after the stream is closed.
                displayStringMemoryStream.Close();

                // The key name must match the one read in the deserialization constructor, or the
                // display string is lost on the way back.
                info.AddValue("displayString", displayStringMemoryStream.ToArray(), typeof(byte[]));
            }

            // The base call adds the message, inner exception and stack trace; without it those
            // would not cross the boundary.
            base.GetObjectData(info, context);
        }
    }
}
