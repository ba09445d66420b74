/*
 * Publishes samples of one topic over MSMQ. Each publisher uses a history queue named from the
 * topic and domain, which holds only the latest sample. On every Publish it also sends a
 * short-lived copy straight to each subscription queue that DomainParticipant.GetSubscribers finds
 * on the local machine. Subscribers peek the history queue when a handler is attached, so a late
 * subscriber still gets the last value.
 */
using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using NORVOLOR.Mustang.PubSub.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Messaging;

namespace NORVOLOR.Mustang.PubSub.Publish
{
    internal class Publisher<TDataType> : IPublisher<TDataType>
    {
        private readonly object syncLock;

        public DomainParticipant Domain { get; }

        public Topic<TDataType> MyTopic { get; }

        public Guid Id { get; }

        public Publisher(string topicName, DomainParticipant participant)
        {
            this.syncLock = new object();

            this.Id = Guid.NewGuid();

            this.Domain = participant;
            this.MyTopic = new Topic<TDataType>(topicName);

            var qname = GetMessageQueueName(topicName, this.Domain.DomainId);
            // The name depends only on topic and domain, so publishers of the same topic share one
            // queue; label, category and permissions are set only when it is created.
            if (MessageQueue.Exists(qname))
            {
                this.publisherHistoryQueue = new MessageQueue(qname);
            }
            else
            {
                this.publisherHistoryQueue = MessageQueue.Create(qname);
                this.publisherHistoryQueue.SetPermissions(Utilities.EveryoneGroupName, MessageQueueAccessRights.FullControl);
                // This label and category match the filter in GetSubscribers, which is why Publish
                // must exclude this queue's own FormatName.
                this.publisherHistoryQueue.Label = this.MyTopic.ToString();
                this.publisherHistoryQueue.Category = this.Domain.DomainGuid;
            }
        }

        public void Publish(TDataType data)
        {
            lock (this.syncLock)
            {
                var msg = SampleFactory.CreateMessage(this.Id, this.MyTopic, data);
                msg.TimeToBeReceived = MessageQueue.InfiniteTimeout;
                // Purging first leaves at most one message, the latest sample; the infinite
                // lifetime keeps it there until the next publish.
                this.publisherHistoryQueue.Purge();
                this.publisherHistoryQueue.Send(msg);
                IEnumerable<string> names = this.Domain.GetSubscribers(this.MyTopic).Select(q => q.FormatName).Where(f => f != this.publisherHistoryQueue.FormatName);
                string n2 = string.Join(",", names);
                // The comma join forms one multiple-element format name, so a single Send reaches
                // every subscriber; with no subscribers the string is empty and nothing is sent.
                // The copy lives 30 seconds so unread samples expire.
                if (!string.IsNullOrEmpty(n2))
                {
                    var f = string.Format(CultureInfo.InvariantCulture, "FormatName:{0}", n2);
                    using (var sendQueue = new MessageQueue(f, QueueAccessMode.Send))
                    {
                        msg = SampleFactory.CreateMessage(this.Id, this.MyTopic, data);
                        msg.TimeToBeReceived = TimeSpan.FromSeconds(30);
                        sendQueue.Send(msg);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MSMQ uses lower case")]
        internal static string GetMessageQueueName(string topic, string domain)
        {
            // Lowercasing matches Topic's own normalisation, so Subscriber.CheckHistoryAndBegin
            // derives the same name for any casing.
            var d = Utilities.GetDeterministicGuid(FormattableString.Invariant($"{topic.ToLowerInvariant()}.{domain}")).ToString();
            return string.Format(CultureInfo.InvariantCulture, @".\Private$\NORVOLOR_h_{0}", d);
        }
        #region IDisposable Support

        private MessageQueue publisherHistoryQueue;
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.publisherHistoryQueue != null)
                    {
                        this.publisherHistoryQueue.Close();
                        this.publisherHistoryQueue.Dispose();
                        this.publisherHistoryQueue = null;
                    }
                }

                disposedValue = true;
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
