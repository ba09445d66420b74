using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.PubSub.Topics
{
    /// <summary>
    /// Represents a topic (or subject) that a publisher can make sample information available for
    /// and subscribers can subscribe to
    /// </summary>
    /// <typeparam name="TDataType">The type of the sample data.</typeparam>
    public class Topic<TDataType> : TopicBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Topic{TDataType}"/> class.
        /// </summary>
        public Topic()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Topic{TDataType}"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MSMQ uses lower case")]
        public Topic(string name)
        {
            // The name is lowercased before the id is derived, so "Temp" and "temp" give the same
            // TopicId and label. The parameterless constructor leaves all three unset for the JSON
            // reader to fill.
            this.TopicType = typeof(TDataType);
            this.TopicName = name.ToLowerInvariant();
            this.TopicId = GenerateTopicId(this.TopicName, this.TopicType);
        }
    }
}
