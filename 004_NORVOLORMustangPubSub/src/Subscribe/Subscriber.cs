/*
 * Receives samples of one topic through a private MSMQ queue that belongs to this subscriber
 * alone. The queue's category and label match what DomainParticipant.GetSubscribers filters on,
 * which is how publishers find it. Receiving starts only when a handler is added to SampleArrived:
 * the latest sample is first replayed from the publisher's history queue, and then an asynchronous
 * receive loop runs. Each completed receive re-arms the next one. Disposal deletes the queue so
 * publishers stop targeting it.
 */
using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using NORVOLOR.Mustang.PubSub.Publish;
using NORVOLOR.Mustang.PubSub.Utility;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Messaging;
using System.Threading;

namespace NORVOLOR.Mustang.PubSub.Subscribe
{
    internal class Subscriber<TDataType> : ISubscriber<TDataType>
    {
        public event EventHandler<ITopicSample<TDataType>> SampleArrived
        {
            add
            {
                // Every add, not just the first, replays the history sample to all current
                // handlers and calls BeginReceive again.
                sampleArrived += value;
                //  if we were ignoring check queue for anything prior to event handler add
                CheckHistoryAndBegin();
            }

            remove
            {
                sampleArrived -= value;
            }
        }

        public DomainParticipant Domain { get; }
        public long Id { get; }

        public Topic<TDataType> MyTopic { get; }

        public Subscriber(string topicName, DomainParticipant participant)
        {
            this.Domain = participant;

            this.MyTopic = new Topic<TDataType>(topicName);

            // The id is unique within the process and names the queue in hex, so every subscriber
            // gets its own queue.
            this.Id = NextId();
            var qname = string.Format(CultureInfo.InvariantCulture, @".\Private$\NORVOLOR_{0:x}", this.Id);
            if (MessageQueue.Exists(qname))
            {
                subscriptionQueue = new MessageQueue(qname);
            }
            else
            {
                subscriptionQueue = MessageQueue.Create(qname);
                // Others may only write and read properties, which is enough for publishers to
                // find the queue and send to it.
                subscriptionQueue.SetPermissions(Utilities.EveryoneGroupName, MessageQueueAccessRights.WriteMessage | MessageQueueAccessRights.GetQueueProperties);
                subscriptionQueue.Category = participant.DomainGuid;
                subscriptionQueue.Label = this.MyTopic.ToString();
            }

            // SetAll makes ArrivedTime readable, which is copied onto each sample.
            subscriptionQueue.MessageReadPropertyFilter.SetAll();
            subscriptionQueue.Formatter = new JsonMessageFormatter<TopicSample<TDataType>>();
            // Only wired here; nothing is received until a SampleArrived handler is added.
            subscriptionQueue.ReceiveCompleted += SubscriptionQueuePeekCompleted;
        }

        private static long lastId;

        /// <summary>
        /// Lock-free monotonic id: it takes the current ticks, or previous + 1 if the clock has not
        /// moved past the last id, and retries if another thread changed lastId in between.
        /// Example: previous 1000 with Ticks 1000 gives 1001.
        /// </summary>
        private static long NextId()
        {
            long candidate, previous;
            do
            {
                previous = Interlocked.Read(ref lastId);
                candidate = Math.Max(DateTime.Now.Ticks, previous + 1);
            }
            while (Interlocked.CompareExchange(ref lastId, candidate, previous) != previous);
            return candidate;
        }

        private void SubscriptionQueuePeekCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            var queue = (MessageQueue)sender;
            try
            {
                var msg = queue.EndReceive(e.AsyncResult);
                // Reading Body runs the JSON formatter; samples for another topic id are dropped,
                // and any failure, including bad JSON, is swallowed so the loop keeps going.
                if (msg.Body is ITopicSample<TDataType> sample && sample.TopicId == MyTopic.TopicId)
                {
                    sample.Arrived = msg.ArrivedTime;
                    OnSampleArrived(sample);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // Re-arms the receive loop; after disposal the queue is closed, so these
                    // exceptions end the loop quietly.
                    queue.BeginReceive();
                }
                catch (MessageQueueException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void CheckHistoryAndBegin()
        {
            var queueName = Publisher<TDataType>.GetMessageQueueName(MyTopic.TopicName, Domain.DomainId);

            if (MessageQueue.Exists(queueName))
            {
                // Peek mode means reading the history does not remove the sample that other
                // subscribers also replay.
                using (var historyQueue = new MessageQueue(queueName, QueueAccessMode.Peek))
                {
                    historyQueue.MessageReadPropertyFilter.SetAll();
                    historyQueue.Formatter = new JsonMessageFormatter<TopicSample<TDataType>>();
                    // The publisher purges before each send, so this is normally the only message;
                    // taking the latest by arrival time still picks correctly if several exist.
                    var lastMessage = historyQueue.GetAllMessages().OrderByDescending(m => m.ArrivedTime).FirstOrDefault();
                    historyQueue.Close();
                    if (lastMessage != null)
                    {
                        try
                        {
                            if (lastMessage.Body is ITopicSample<TDataType> sample && sample.TopicId == MyTopic.TopicId)
                            {
                                sample.Arrived = lastMessage.ArrivedTime;
                                OnSampleArrived(sample);
                            }
                        }
                        catch (JsonException)
                        {
                            // The topic's last sample was published with another data type.
                        }
                    }
                }
            }

            // Live receiving starts only after the history replay, so the replayed sample is
            // delivered before any new one.
            subscriptionQueue.BeginReceive();
        }


        private void OnSampleArrived(ITopicSample<TDataType> sample)
        {
            // With IgnoreSelf set, samples whose publication id matches a publisher in this same
            // participant are dropped.
            if (Domain.IgnoreSelf && Domain.HasPublisher(sample))
            {
                return;
            }

            sampleArrived?.Invoke(this, sample);
        }

        #region IDisposable Support

        private bool disposedValue = false; // To detect redundant calls
        private EventHandler<ITopicSample<TDataType>> sampleArrived;
        private MessageQueue subscriptionQueue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (subscriptionQueue != null)
                    {
                        // The handler is detached before closing so no further receive completes
                        // into this instance.
                        subscriptionQueue.ReceiveCompleted -= SubscriptionQueuePeekCompleted;
                        subscriptionQueue.Close();
                        subscriptionQueue.Dispose();
                        try
                        {
                            // Deleting the queue removes it from GetSubscribers results; a failed
                            // delete is ignored.
                            MessageQueue.Delete(subscriptionQueue.Path);
                        }
                        catch(MessageQueueException)
                        {
                        }
                        subscriptionQueue = null;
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
