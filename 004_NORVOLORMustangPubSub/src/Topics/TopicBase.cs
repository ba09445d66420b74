using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace NORVOLOR.Mustang.PubSub.Topics
{
    /// <summary>
    /// Represents a topic (or subject) that a publisher can make sample information available for
    /// and subscribers can subscribe to
    /// </summary>
    public abstract class TopicBase
    {
        /// <summary>
        /// Gets or sets the name of the topic.
        /// </summary>
        /// <value>
        /// The name of the topic.
        /// </value>
        public string TopicName { get; set; }

        /// <summary>
        /// Gets or sets the type of the topic.
        /// </summary>
        /// <value>
        /// The type of the topic.
        /// </value>
        public Type TopicType { get; set; }

        /// <summary>
        /// Gets or sets the topic identifier.
        /// </summary>
        /// <value>
        /// The topic identifier.
        /// </value>
        public Guid TopicId { get; set; }

        /// <summary>
        /// Generates the topic identifier based on the supplied topic name and data types
        /// </summary>
        /// <param name="topicname">The topicname.</param>
        /// <param name="topicType">The type of the topic.</param>
        /// <returns>A deterministic Guid based on the supplied inputs</returns>
        public static Guid GenerateTopicId(string topicname, Type topicType)
        {
            // For example, Topic<double>("Temp") hashes "temp/" followed by
            // typeof(double).AssemblyQualifiedName. That name includes the assembly version, so
            // peers using different versions of the data type's assembly get different ids.
            return GetDeterministicGuid(FormattableString.Invariant($"{topicname}/{topicType.AssemblyQualifiedName}"));
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MSMQ uses lowercase")]
        public override string ToString()
        {
            // This serves as the queue label, e.g. "temp.double" for Topic<double>("Temp"). Only
            // the short type name is used, so equal Names in different namespaces share a label.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.TopicName, this.TopicType.Name.ToLowerInvariant());
        }

        private static Guid GetDeterministicGuid(string typeName)
        {
            // An MD5 hash is exactly 16 bytes, the length the Guid constructor needs. The input
            // here is UTF-8, unlike Utilities.GetDeterministicGuid.
            var md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(typeName);
            byte[] hash = md5.ComputeHash(bytes);

            return new Guid(hash);
        }
    }
}
