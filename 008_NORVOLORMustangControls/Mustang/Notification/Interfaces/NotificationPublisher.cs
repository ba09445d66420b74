using System;
using System.Configuration;
using System.Net.Sockets;
using System.ServiceModel;
using log4net;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
    /// <summary>
    /// Sends the user notifications to the notification service (<see cref="INotificationPublisher"/>)
    /// at the address of the settings, over one session that is opened at the first notification
    /// and closed on disposal. A service that can't be reached loses the notification, which is
    /// logged instead.
    /// </summary>
    public sealed class NotificationPublisher : IDisposable, INotificationPublisherCallback
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(NotificationPublisher));
        private DuplexChannelFactory<INotificationPublisher> factory;
        private INotificationPublisher channel;

        /// <summary>Sends a notification to the service.</summary>
        public void SendNotification(NotificationDataPublished notification)
        {
            try
            {
                if (channel == null)
                {
                    var address = new EndpointAddress(NotificationPublisherSettings.Default.ServiceAddress);
                    factory = new DuplexChannelFactory<INotificationPublisher>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None), address);
                    channel = factory.CreateChannel();
                    channel.Initialise();
                }

                channel.SendNotification(notification);
            }
            catch (Exception e) when (e is CommunicationException || e is TimeoutException || e is SocketException)
            {
                // Mono's WCF reports a refused connection as a SocketException.
                Log.Warn($"Notification {notification.SenderId}/{notification.MessageId} not delivered: {notification.LogMessage}", e);
                Close();
            }
        }

        /// <summary>Closes the session with the service.</summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>The service dismissed a notification; nothing is shown by the publisher itself.</summary>
        void INotificationPublisherCallback.NotificationDismissed(int senderId, int messageId)
        {
        }

        /// <summary>The cloud connection changed; nothing is shown by the publisher itself.</summary>
        void INotificationPublisherCallback.S3CloudConnectionStateChanged(S3CloudConnectionState previousState, S3CloudConnectionState newState)
        {
        }

        private void Close()
        {
            if (channel is ICommunicationObject communicationObject)
            {
                try
                {
                    communicationObject.Close();
                }
                catch (Exception e) when (e is CommunicationException || e is TimeoutException)
                {
                    communicationObject.Abort();
                }
            }

            factory?.Abort();
            channel = null;
            factory = null;
        }
    }

    /// <summary>
    /// Where the notification service is, read from the application's configuration file
    /// (section applicationSettings/NORVOLOR.Mustang.Notification.Interfaces.NotificationPublisherSettings).
    /// </summary>
    public sealed class NotificationPublisherSettings : ApplicationSettingsBase
    {
        /// <summary>Gets the settings.</summary>
        public static NotificationPublisherSettings Default { get; } = (NotificationPublisherSettings)Synchronized(new NotificationPublisherSettings());

        /// <summary>Gets the address of the notification service, on this machine by default.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("net.tcp://localhost:8741/NotificationPublisher")]
        public string ServiceAddress => (string)this[nameof(ServiceAddress)];
    }
}
