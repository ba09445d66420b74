using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using NORVOLOR.Mustang.PubSub.Publish;
using NORVOLOR.Mustang.PubSub.Utility;
using System;
using System.Globalization;
using System.Linq;
using System.Messaging;

namespace NORVOLOR.Mustang.PubSub.Subscribe
{
    internal class Subscriber<TDataType> : ISubscriber<TDataType>
    {
        public event EventHandler<ITopicSample<TDataType>> SampleArrived
        {
            add
            {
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

            this.Id = DateTime.Now.Ticks;
            var qname = string.Format(CultureInfo.InvariantCulture, @".\Private$\NORVOLOR_{0:x}", this.Id);
            if (MessageQueue.Exists(qname))
            {
                subscriptionQueue = new MessageQueue(qname);
            }
            else
            {
                subscriptionQueue = MessageQueue.Create(qname);
                subscriptionQueue.SetPermissions(Utilities.EveryoneGroupName, MessageQueueAccessRights.FullControl);
                subscriptionQueue.Category = participant.DomainGuid;
                subscriptionQueue.Label = this.MyTopic.ToString();
            }

            subscriptionQueue.MessageReadPropertyFilter.SetAll();
            subscriptionQueue.Formatter = new JsonMessageFormatter<ITopicSample>();
            subscriptionQueue.ReceiveCompleted += SubscriptionQueuePeekCompleted;
        }

        private void SubscriptionQueuePeekCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            var queue = (MessageQueue)sender;
            try
            {
                var msg = queue.EndReceive(e.AsyncResult);
                if (msg.Body is ITopicSample<TDataType> sample)
                {
                    sample.Arrived = msg.ArrivedTime;
                    OnSampleArrived(sample);
                }
            }
            finally
            {
                queue.BeginReceive();
            }
        }

        private void CheckHistoryAndBegin()
        {
            var queueName = Publisher<TDataType>.GetMessageQueueName(MyTopic.TopicName, Domain.DomainId);

            if (MessageQueue.Exists(queueName))
            {
                using (var historyQueue = new MessageQueue(queueName, QueueAccessMode.Peek))
                {
                    historyQueue.MessageReadPropertyFilter.SetAll();
                    historyQueue.Formatter = new JsonMessageFormatter<ITopicSample>();
                    var lastMessage = historyQueue.GetAllMessages().OrderByDescending(m => m.ArrivedTime).FirstOrDefault();
                    historyQueue.Close();
                    if (lastMessage != null)
                    {
                        if (lastMessage.Body is ITopicSample<TDataType> sample)
                        {
                            sample.Arrived = lastMessage.ArrivedTime;
                            OnSampleArrived(sample);
                        }
                    }
                }
            }

            subscriptionQueue.BeginReceive();
        }


        private void OnSampleArrived(ITopicSample<TDataType> sample)
        {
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
                        subscriptionQueue.ReceiveCompleted -= SubscriptionQueuePeekCompleted;
                        subscriptionQueue.Close();
                        subscriptionQueue.Dispose();
                        try
                        {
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
