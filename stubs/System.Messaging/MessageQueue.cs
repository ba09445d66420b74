// Stand-in for System.Messaging (MSMQ), which this machine doesn't have: a small working replacement
// with only the members NORVOLOR.Mustang.PubSub calls. Private queues are kept on this machine, one
// folder a queue under a base folder (the MESSAGE_QUEUES_DIR environment variable, else
// <temp>/MessageQueues), each message a file in it, so that senders and receivers in several
// processes meet. Access modes and permissions are taken but not enforced: a queue's folder has
// the rights of the base folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.Messaging
{
    /// <summary>
    /// A private message queue on this machine.
    /// </summary>
    public class MessageQueue : IDisposable
    {
        /// <summary>
        /// A message sent with this time to be received never expires.
        /// </summary>
        public static readonly TimeSpan InfiniteTimeout = TimeSpan.MaxValue;

        private const string FormatNamePrefix = "FormatName:";

        private const string PrivatePrefix = @"private$\";

        private const string PropertiesFile = "queue.properties";

        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(20);

        private readonly object sync = new object();

        private readonly string[] folders;

        private readonly bool byFormatName;

        private int receiveGeneration;

        private bool disposed;

        /// <summary>
        /// Opens the queue at a path (<c>.\Private$\name</c>) or format name
        /// (<c>FormatName:DIRECT=OS:machine\private$\name</c>, several separated by commas to send to all).
        /// </summary>
        /// <param name="path">The path or format name.</param>
        public MessageQueue(string path)
        {
            this.Path = path;
            this.byFormatName = path.StartsWith(FormatNamePrefix, StringComparison.OrdinalIgnoreCase);
            var names = this.byFormatName ? path.Substring(FormatNamePrefix.Length).Split(',') : new[] { path };
            this.folders = names.Select(n => System.IO.Path.Combine(QueuesFolder, NameOf(n))).ToArray();
        }

        /// <summary>
        /// Opens the queue at a path or format name for the given access.
        /// </summary>
        /// <param name="path">The path or format name.</param>
        /// <param name="accessMode">The access asked for.</param>
        public MessageQueue(string path, QueueAccessMode accessMode)
            : this(path)
        {
        }

        /// <summary>
        /// Raised when a message is received after <see cref="BeginReceive"/>.
        /// </summary>
        public event ReceiveCompletedEventHandler ReceiveCompleted;

        /// <summary>
        /// Gets the path the queue was opened with.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets the queue's name, <c>private$\name</c>.
        /// </summary>
        public string QueueName => PrivatePrefix + System.IO.Path.GetFileName(this.folders[0]);

        /// <summary>
        /// Gets the name that addresses the queue directly.
        /// </summary>
        public string FormatName => @"DIRECT=OS:" + Environment.MachineName.ToLowerInvariant() + @"\" + this.QueueName;

        /// <summary>
        /// Gets or sets the queue's label.
        /// </summary>
        public string Label
        {
            get { return this.ReadProperties()[1]; }
            set { this.WriteProperties(this.Category, value); }
        }

        /// <summary>
        /// Gets or sets the queue's category.
        /// </summary>
        public Guid Category
        {
            get { return Guid.TryParse(this.ReadProperties()[0], out var category) ? category : Guid.Empty; }
            set { this.WriteProperties(value, this.Label); }
        }

        /// <summary>
        /// Gets the properties read with each message.
        /// </summary>
        public MessagePropertyFilter MessageReadPropertyFilter { get; } = new MessagePropertyFilter();

        /// <summary>
        /// Gets or sets the formatter that reads the bodies of received messages.
        /// </summary>
        public IMessageFormatter Formatter { get; set; }

        private static string QueuesFolder =>
            Environment.GetEnvironmentVariable("MESSAGE_QUEUES_DIR") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MessageQueues");

        /// <summary>
        /// Tells whether a queue exists.
        /// </summary>
        /// <param name="path">The queue's path.</param>
        /// <returns>Whether it exists.</returns>
        public static bool Exists(string path)
        {
            return Directory.Exists(new MessageQueue(path).folders[0]);
        }

        /// <summary>
        /// Creates a queue.
        /// </summary>
        /// <param name="path">The new queue's path.</param>
        /// <returns>The new queue.</returns>
        /// <exception cref="MessageQueueException">The queue exists already.</exception>
        public static MessageQueue Create(string path)
        {
            var queue = new MessageQueue(path);
            if (Directory.Exists(queue.folders[0]))
            {
                throw new MessageQueueException("The queue exists already: " + path);
            }

            Directory.CreateDirectory(queue.folders[0]);
            return queue;
        }

        /// <summary>
        /// Deletes a queue with its messages.
        /// </summary>
        /// <param name="path">The queue's path.</param>
        /// <exception cref="MessageQueueException">There is no such queue.</exception>
        public static void Delete(string path)
        {
            var folder = new MessageQueue(path).folders[0];
            if (!Directory.Exists(folder))
            {
                throw new MessageQueueException("The queue does not exist: " + path);
            }

            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Lists the private queues of a machine, which must be this one.
        /// </summary>
        /// <param name="machineName">The machine: "." or this machine's name.</param>
        /// <returns>The machine's private queues.</returns>
        public static MessageQueue[] GetPrivateQueuesByMachine(string machineName)
        {
            if (machineName != "." && !machineName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                throw new MessageQueueException("Queues are kept on this machine only, not on " + machineName);
            }

            return Directory.Exists(QueuesFolder)
                ? Directory.GetDirectories(QueuesFolder).Select(d => new MessageQueue(@".\" + PrivatePrefix + System.IO.Path.GetFileName(d))).ToArray()
                : new MessageQueue[0];
        }

        /// <summary>
        /// Lets an account use the queue; the queue's folder keeps the base folder's rights.
        /// </summary>
        /// <param name="user">The account.</param>
        /// <param name="rights">The rights given.</param>
        public void SetPermissions(string user, MessageQueueAccessRights rights)
        {
            this.ReadProperties();
        }

        /// <summary>
        /// Sends a message, or an object as the body of one, to the queue (to each queue of a format name list).
        /// </summary>
        /// <param name="obj">The message or body.</param>
        public void Send(object obj)
        {
            var message = obj as Message ?? new Message(obj, this.Formatter);
            message.Formatter.Write(message, message.Body);
            var body = new MemoryStream();
            message.BodyStream.Position = 0;
            message.BodyStream.CopyTo(body);
            var expires = message.TimeToBeReceived == InfiniteTimeout ? long.MaxValue : (DateTime.UtcNow + message.TimeToBeReceived).Ticks;
            foreach (var folder in this.folders)
            {
                var name = System.IO.Path.Combine(folder, FormattableString.Invariant($"{DateTime.UtcNow.Ticks:D19}-{Guid.NewGuid():N}"));
                try
                {
                    using (var writer = new BinaryWriter(File.Create(name + ".tmp")))
                    {
                        writer.Write(DateTime.Now.ToBinary());
                        writer.Write(expires);
                        writer.Write((int)body.Length);
                        writer.Write(body.ToArray());
                    }

                    File.Move(name + ".tmp", name + ".msg");
                }
                catch (DirectoryNotFoundException) when (this.byFormatName)
                {
                    // Like a direct format name to a queue that is gone: the message is dropped.
                }
                catch (DirectoryNotFoundException)
                {
                    throw new MessageQueueException("The queue does not exist: " + this.Path);
                }
            }
        }

        /// <summary>
        /// Deletes all messages in the queue.
        /// </summary>
        public void Purge()
        {
            foreach (var file in MessageFiles(this.folders[0]))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Reads all messages in the queue, oldest first, without removing them.
        /// </summary>
        /// <returns>The messages.</returns>
        public Message[] GetAllMessages()
        {
            return MessageFiles(this.folders[0]).Select(this.ReadMessage).Where(m => m != null).ToArray();
        }

        /// <summary>
        /// Starts receiving the next message; <see cref="ReceiveCompleted"/> is raised when one is received.
        /// </summary>
        /// <returns>The pending receive, for <see cref="EndReceive"/>.</returns>
        public IAsyncResult BeginReceive()
        {
            var result = new ReceiveResult();
            int generation;
            lock (this.sync)
            {
                if (this.disposed)
                {
                    return result;
                }

                generation = this.receiveGeneration;
            }

            new Thread(() => this.Receive(result, generation)) { IsBackground = true }.Start();
            return result;
        }

        /// <summary>
        /// Ends a receive, waiting for its message.
        /// </summary>
        /// <param name="asyncResult">The receive started by <see cref="BeginReceive"/>.</param>
        /// <returns>The message received.</returns>
        public Message EndReceive(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return ((ReceiveResult)asyncResult).Message;
        }

        /// <summary>
        /// Closes the queue, cancelling pending receives.
        /// </summary>
        public void Close()
        {
            lock (this.sync)
            {
                this.receiveGeneration++;
            }
        }

        /// <summary>
        /// Closes the queue for good.
        /// </summary>
        public void Dispose()
        {
            lock (this.sync)
            {
                this.Close();
                this.disposed = true;
            }
        }

        private static string NameOf(string pathOrFormatName)
        {
            return pathOrFormatName.Substring(pathOrFormatName.LastIndexOf('\\') + 1).ToLowerInvariant();
        }

        private static IEnumerable<string> MessageFiles(string folder)
        {
            try
            {
                return Directory.GetFiles(folder, "*.msg").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                return new string[0];
            }
        }

        private void Receive(ReceiveResult result, int generation)
        {
            while (true)
            {
                lock (this.sync)
                {
                    if (generation != this.receiveGeneration)
                    {
                        return;
                    }
                }

                foreach (var file in MessageFiles(this.folders[0]))
                {
                    var taken = System.IO.Path.ChangeExtension(file, ".taken");
                    try
                    {
                        File.Move(file, taken);
                    }
                    catch (IOException)
                    {
                        // Another receiver took it first.
                        continue;
                    }

                    var message = this.ReadMessage(taken);
                    File.Delete(taken);
                    if (message != null)
                    {
                        result.Complete(message);
                        this.ReceiveCompleted?.Invoke(this, new ReceiveCompletedEventArgs(result));
                        return;
                    }
                }

                Thread.Sleep(PollInterval);
            }
        }

        private Message ReadMessage(string file)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(file);
            }
            catch (IOException)
            {
                return null;
            }

            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var arrived = DateTime.FromBinary(reader.ReadInt64());
                if (reader.ReadInt64() < DateTime.UtcNow.Ticks)
                {
                    File.Delete(file);
                    return null;
                }

                var body = reader.ReadBytes(reader.ReadInt32());
                return new Message(this.Formatter, new MemoryStream(body), this.MessageReadPropertyFilter.ArrivedTime ? arrived : (DateTime?)null);
            }
        }

        private string[] ReadProperties()
        {
            if (!Directory.Exists(this.folders[0]))
            {
                throw new MessageQueueException("The queue does not exist: " + this.Path);
            }

            var file = System.IO.Path.Combine(this.folders[0], PropertiesFile);
            var lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            return new[] { lines.FirstOrDefault() ?? string.Empty, lines.Skip(1).FirstOrDefault() ?? string.Empty };
        }

        private void WriteProperties(Guid category, string label)
        {
            File.WriteAllLines(System.IO.Path.Combine(this.folders[0], PropertiesFile), new[] { category.ToString(), label });
        }

        private sealed class ReceiveResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);

            public Message Message { get; private set; }

            public object AsyncState => null;

            public WaitHandle AsyncWaitHandle => this.done;

            public bool CompletedSynchronously => false;

            public bool IsCompleted => this.done.WaitOne(0);

            public void Complete(Message message)
            {
                this.Message = message;
                this.done.Set();
            }
        }
    }

    /// <summary>
    /// Handles <see cref="MessageQueue.ReceiveCompleted"/>.
    /// </summary>
    /// <param name="sender">The queue.</param>
    /// <param name="e">The completed receive.</param>
    public delegate void ReceiveCompletedEventHandler(object sender, ReceiveCompletedEventArgs e);

    /// <summary>
    /// The data of <see cref="MessageQueue.ReceiveCompleted"/>.
    /// </summary>
    public class ReceiveCompletedEventArgs : EventArgs
    {
        internal ReceiveCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.AsyncResult = asyncResult;
        }

        /// <summary>
        /// Gets the completed receive, for <see cref="MessageQueue.EndReceive"/>.
        /// </summary>
        public IAsyncResult AsyncResult { get; }
    }

    /// <summary>
    /// The access a queue is opened for.
    /// </summary>
    public enum QueueAccessMode
    {
        /// <summary>Send only.</summary>
        Send,

        /// <summary>Peek only.</summary>
        Peek,
    }

    /// <summary>
    /// Rights on a queue.
    /// </summary>
    [Flags]
    public enum MessageQueueAccessRights
    {
        /// <summary>Sending messages to the queue.</summary>
        WriteMessage = 1,

        /// <summary>Reading the queue's properties.</summary>
        GetQueueProperties = 2,

        /// <summary>All rights.</summary>
        FullControl = ~0,
    }

    /// <summary>
    /// A failed queue operation.
    /// </summary>
    public class MessageQueueException : ExternalException
    {
        internal MessageQueueException(string message)
            : base(message)
        {
        }
    }
}
