using NORVOLOR.Mustang.PubSub.Subscribe;
using NORVOLOR.Mustang.PubSub.Publish;
using NORVOLOR.Mustang.PubSub.Topics;
using NORVOLOR.Mustang.PubSub.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Messaging;

namespace NORVOLOR.Mustang.PubSub.Domain
{
    /// <summary>
    /// Represents a loose grouping of publishers and subscribers defined in the Dataspace Service Specification.
    /// </summary>
    public class DomainParticipant : IDisposable
    {
        /// <summary>
        /// Holds one participant per domain string for the whole process. Keys use the default
        /// ordinal, case-sensitive comparer, so "Alpha" and "alpha" give two participants.
        /// </summary>
        private static readonly Dictionary<string, DomainParticipant> Participants = new Dictionary<string, DomainParticipant>();

        /// <summary>
        /// Guards Participants across threads. Each participant's own dictionaries use privateSync
        /// instead.
        /// </summary>
        private static readonly object StaticSync = new object();

        private readonly object privateSync = new object();

        private readonly Dictionary<Guid, IPublisher> publishers;

        private readonly Dictionary<Guid, ISubscriber> subscribers;

        /// <summary>
        /// Creates the participant.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <returns></returns>
        public static DomainParticipant CreateParticipant(string domain)
        {
            // A domain seen before returns the existing participant, so all callers share its
            // publishers, subscribers and IgnoreSelf setting. A null domain throws from the
            // dictionary lookup.
            DomainParticipant p = null;
            lock (StaticSync)
            {
                if (Participants.ContainsKey(domain))
                {
                    p = Participants[domain];
                }
                else
                {
                    p = new DomainParticipant(domain);
                    Participants.Add(domain, p);
                }
            }

            return p;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore self] meaning sent messages will not be
        /// received by local <see cref="ISubscriber" /> instances
        /// </summary>
        public bool IgnoreSelf { get; set; }

        /// <summary>
        /// Gets this participants domain identifier
        /// </summary>
        /// <value>
        /// The domain identifier.
        /// </value>
        public string DomainId { get; }

        /// <summary>
        /// Gets the domain unique identifier to use as a <see cref="System.Messaging.MessageQueue.Category">MessageQueue.Category</see> value.
        /// </summary>
        /// <value>
        /// The domain unique identifier.
        /// </value>
        public Guid DomainGuid { get; }

        private DomainParticipant(string domainId)
        {
            // DomainId is the Base32 form of the domain so it can sit inside queue names.
            // DomainGuid hashes the raw string and is stamped on queues as their Category, which
            // GetSubscribers matches on.
            this.DomainId = Utilities.Base32Encode(domainId);
            this.DomainGuid = Utilities.GetDeterministicGuid(domainId);
            this.publishers = new Dictionary<Guid, IPublisher>();
            this.subscribers = new Dictionary<Guid, ISubscriber>();
        }

        ~DomainParticipant()
        {
            this.Dispose(true);
        }

        internal bool HasPublisher(ITopicSample sample)
        {
            // This is true only when this participant holds the publisher for the sample's topic
            // and that publisher's Id equals the sample's PublicationId. A null sample yields
            // false. OnSampleArrived uses this to drop self-sent samples when IgnoreSelf is set.
            bool result = false;
            lock (this.privateSync)
            {
                if (sample != null)
                {
                    result = this.publishers.ContainsKey(sample.TopicId) && (this.publishers[sample.TopicId].Id == sample.PublicationId);
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the active subscribers on specified topic. This is based on the Dataspace Service Specification for label.
        /// </summary>
        /// <param name="topic">The topic.</param>
        /// <returns><see cref="MessageQueue"/> instances representing the subscriptions active in the current Domain Participant</returns>
        public Collection<MessageQueue> GetSubscribers(TopicBase topic)
        {
            // Queue labels are written from TopicBase.ToString, e.g. "temp.double", so this string
            // is built the same way to match.
            var queueLabel = string.Format(CultureInfo.InvariantCulture, "{0}", topic);
            var activeSubscribers = new List<MessageQueue>();
            // Only private queues on the local machine are scanned. Both subscription queues and
            // publisher history queues carry this Category and label, so a caller must filter out
            // a history queue itself.
            foreach (MessageQueue queue in MessageQueue.GetPrivateQueuesByMachine("."))
            {
                if (queue.Category.Equals(this.DomainGuid) && queue.Label.Equals(queueLabel))
                {
                    activeSubscribers.Add(queue);
                }
            }

            return new Collection<MessageQueue>(activeSubscribers);
        }

        /// <summary>
        /// Gets a new instance of type <see cref="IPublisher{TDataType}"/> associated with the <see cref="DomainParticipant"/>
        /// </summary>
        /// <typeparam name="TDataType">The type of data managed by the publisher</typeparam>
        /// <param name="topicName">Name of the topic.</param>
        /// <returns>an <see cref="IPublisher{TDataType}"/> instance</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MSMQ uses lower case")]
        public IPublisher<TDataType> GetPublisher<TDataType>(string topicName)
        {
            IPublisher<TDataType> pub;
            lock (this.privateSync)
            {
                // Publishers are keyed by a topic id built from the lowercased name and the data
                // type. "Temp" and "temp" share one publisher, while the same name with another
                // type gets its own.
                var f = Topic<TDataType>.GenerateTopicId(topicName.ToLower(CultureInfo.InvariantCulture), typeof(TDataType));
                if (this.publishers.ContainsKey(f))
                {
                    pub = this.publishers[f] as IPublisher<TDataType>;
                }
                else
                {
                    pub = new Publisher<TDataType>(topicName, this);
                    this.publishers.Add(f, pub);
                }
            }

            return pub;
        }

        /// <summary>
        /// Gets a new instance of type <see cref="ISubscriber{TDataType}"/> associated with the <see cref="DomainParticipant"/>
        /// </summary>
        /// <typeparam name="TDataType">The type of data managed by the subscriber</typeparam>
        /// <param name="topicName">Name of the topic.</param>
        /// <returns>an <see cref="ISubscriber{TDataType}"/> instance</returns>
        public ISubscriber<TDataType> GetSubscriber<TDataType>(string topicName)
        {
            ISubscriber<TDataType> sub;
            lock (this.privateSync)
            {
                // There is one subscriber per topic id per participant. Repeated calls return the
                // same instance, and with it the same subscription queue and event.
                var f = Topic<TDataType>.GenerateTopicId(topicName, typeof(TDataType));
                if (this.subscribers.ContainsKey(f))
                {
                    sub = this.subscribers[f] as ISubscriber<TDataType>;
                }
                else
                {
                    sub = new Subscriber<TDataType>(topicName, this);
                    this.subscribers.Add(f, sub);
                }
            }

            return sub;
        }
        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Publishers are disposed first, then subscribers. The dictionaries are
                    // cleared, so later Get calls create fresh instances.
                    lock (privateSync)
                    {
                        foreach (var p in this.publishers.Values.OfType<IDisposable>())
                        {
                            p.Dispose();
                        }
                        this.publishers.Clear();
                        foreach (var s in this.subscribers.Values.OfType<IDisposable>())
                        {
                            s.Dispose();
                        }
                        this.subscribers.Clear();
                    }
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
