// Stand-in for System.Messaging (MSMQ), which this machine doesn't have: the message, its
// formatter and the read filter, with only the members NORVOLOR.Mustang.PubSub calls.
using System.IO;

namespace System.Messaging
{
    /// <summary>
    /// A message: a body, written and read by a formatter, and its properties.
    /// </summary>
    public class Message
    {
        private readonly DateTime? arrivedTime;

        private object body;

        private bool hasBody;

        /// <summary>
        /// Creates a message to send.
        /// </summary>
        /// <param name="body">The body.</param>
        /// <param name="formatter">The formatter that writes the body when the message is sent.</param>
        public Message(object body, IMessageFormatter formatter)
        {
            this.body = body;
            this.hasBody = true;
            this.Formatter = formatter;
        }

        internal Message(IMessageFormatter formatter, Stream bodyStream, DateTime? arrivedTime)
        {
            this.Formatter = formatter;
            this.BodyStream = bodyStream;
            this.arrivedTime = arrivedTime;
        }

        /// <summary>
        /// Gets the body; of a received message, read by the queue's formatter.
        /// </summary>
        public object Body
        {
            get
            {
                if (!this.hasBody)
                {
                    if (this.Formatter == null)
                    {
                        throw new InvalidOperationException("No formatter is set to read the body.");
                    }

                    this.body = this.Formatter.Read(this);
                    this.hasBody = true;
                }

                return this.body;
            }
        }

        /// <summary>
        /// Gets or sets the body as the formatter wrote it.
        /// </summary>
        public Stream BodyStream { get; set; }

        /// <summary>
        /// Gets the time the message reached the queue (local time).
        /// </summary>
        /// <exception cref="InvalidOperationException">The queue's read filter left it out.</exception>
        public DateTime ArrivedTime => this.arrivedTime ?? throw new InvalidOperationException("ArrivedTime was not read; see MessageReadPropertyFilter.");

        /// <summary>
        /// Gets or sets how long the message may wait in the queue before it is dropped.
        /// </summary>
        public TimeSpan TimeToBeReceived { get; set; } = MessageQueue.InfiniteTimeout;

        internal IMessageFormatter Formatter { get; }
    }

    /// <summary>
    /// Writes a message body into a message and reads it back.
    /// </summary>
    public interface IMessageFormatter
    {
        /// <summary>
        /// Reads the body of a message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The body.</returns>
        object Read(Message message);

        /// <summary>
        /// Writes an object as the body of a message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="obj">The body.</param>
        void Write(Message message, object obj);
    }

    /// <summary>
    /// Which message properties a queue reads; the body always, the arrival time after <see cref="SetAll"/>.
    /// </summary>
    public class MessagePropertyFilter
    {
        internal bool ArrivedTime { get; private set; }

        /// <summary>
        /// Reads all properties.
        /// </summary>
        public void SetAll()
        {
            this.ArrivedTime = true;
        }
    }
}
