/*
 * Mirrors a remote property bag locally over a JSON web channel. The constructor opens a request
 * channel and starts a long-running main loop. The loop first loads the server's full property
 * list, then long-polls the server for events on a second channel. Events add, remove or
 * re-describe entries in the properties dictionary and store new values in their managers. They
 * are then passed on to subscribers as CollectionChanged and PropertyChanged on the loop thread.
 * The dictionary, guarded by syncObject, is shared with the request methods in the other half of
 * the class. Dispose cancels the loop and releases the channel and factory.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.ServiceModel.Channels;
    using log4net;
    using Saturn.PropertyBag;
    using Saturn.PropertyBag.PropertyObjectManagers;
    using Infrastructure;
    using System.ServiceModel;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Saturn.PropertyBag.WriteCollection;
    using System.Text.RegularExpressions;
    using System.Globalization;
    using System.Reflection;

    public partial class PropertyBagWebClientJSON : IPropertyBag, IPropertyObjectManagerCollection
    {
        /// <summary>
        /// Bounds consecutive event-handling failures in MainLoop; the check there shows how many
        /// channel rebuilds this allows.
        /// </summary>
        private const int RETRY_COUNT = 10;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog logConsole = LogManager.GetLogger("Console");

        /// <summary>
        /// Server-side wait given to each GetEvents long poll.
        /// </summary>
        private static TimeSpan timeout = TimeSpan.FromSeconds(10.0);

        private static string TIMEOUT_STRING
        {
            // Built once and then reused: the ten-second TimeSpan prints as "00:00:10", and
            // Uri.EscapeDataString turns it into "00%3A00%3A10" for use in a URI.
            get
            {
                if (PropertyBagWebClientJSON.timeoutString == null)
                {
                    PropertyBagWebClientJSON.timeoutString = Uri.EscapeDataString(PropertyBagWebClientJSON.timeout.ToString());
                }

                return PropertyBagWebClientJSON.timeoutString;
            }
        }

        private static string timeoutString;

        /// <summary>
        /// Sent as the first argument of every server call made by this client.
        /// </summary>
        private string accessTokenId;

        private IWebChannelFactory<IPropertyBagContractJSON> clientFactory; 
        /// <summary>
        /// Cancelled by Dispose to stop MainLoop, which reads its token once at start.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Serialises the disposing branch; because each field is nulled after release, a second
        /// Dispose skips every step.
        /// </summary>
        private object disposeLock;

        /// <summary>
        /// Channel used by the request methods; MainLoop opens its own channel from the same
        /// factory.
        /// </summary>
        private IPropertyBagContractJSON mainChannel;

        private Task mainTask;

        private string ownerId;

        /// <summary>
        /// Registered paths and their managers, read and changed under syncObject by both the event
        /// thread and callers.
        /// </summary>
        private Dictionary<PropertyPath, PropertyObjectManagerClient> properties;

        internal object syncObject;

        /// <summary>
        /// Name and validator pairs, run in insertion order by ValidateWriteCollection.
        /// </summary>
        private List<Tuple<string, Validator>> validators;

        internal PropertyBagWebClientJSON(
            string ownerId,
            string accessTokenId,
            Uri fullPropertyBagPath,
            IWebChannelFactory<IPropertyBagContractJSON> clientFactory)
        {
            this.ownerId = ownerId;
            this.accessTokenId = accessTokenId;
            this.cts = new CancellationTokenSource();
            this.disposeLock = new object();
            this.properties = new Dictionary<PropertyPath, PropertyObjectManagerClient>();
            this.syncObject = new object();
            this.validators = new List<Tuple<string, Validator>>();

            this.clientFactory = clientFactory;
            this.mainChannel = this.clientFactory.CreateChannel();
            // Combines the bag address with the channel's ToString; MainLoop captures this name
            // for its final log line.
            this.Name = "JSON client:" + fullPropertyBagPath.ToString() + "___" + this.mainChannel.ToString();
            this.Reference = Guid.NewGuid();

            // The constructor blocks until MainLoop has loaded the property list. MainLoop sets
            // the event after GetAllCurrentPropertiesFromServer. If MainLoop throws first, the
            // faulted-only continuation sets it instead, so an early failure does not wait out the
            // full 30 seconds.
            using (ManualResetEventSlim threadRunningEvent = new ManualResetEventSlim())
            {
                this.mainTask = Task.Factory.StartNew(
                    this.MainLoop,
                                    threadRunningEvent,
                                    this.cts.Token,
                                    TaskCreationOptions.LongRunning,
                                    TaskScheduler.Default);

                this.mainTask.ContinueWith(
                    t =>
                    {
                        threadRunningEvent.Set();
                    },
                    TaskContinuationOptions.OnlyOnFaulted);

                // After 30 seconds the constructor carries on even if the list is not loaded yet.
                threadRunningEvent.Wait(TimeSpan.FromSeconds(30), this.cts.Token);

                if (this.mainTask.IsFaulted)
                {
                    // A faulted loop rethrows its first inner exception here with its original
                    // stack trace, so a failed initial load makes construction fail.
                    ExceptionDispatchInfo.Capture(this.mainTask.Exception.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// Uses the default WebClientFactory for the given address; the internal overload accepts
        /// any factory.
        /// </summary>
        public PropertyBagWebClientJSON(
            string ownerId,
            string accessTokenId,
            Uri fullPropertyBagPath)
            : this(
                ownerId,
                accessTokenId,
                fullPropertyBagPath,
                new WebClientFactory<IPropertyBagContractJSON>(fullPropertyBagPath))
        {
        }

        ~PropertyBagWebClientJSON()
        {
            // Dispose(false) skips every step, since all cleanup sits in the disposing branch.
            this.Dispose(false);
        }

        public void AddValidator(string name, Validator validator)
        {
            // A List allows duplicates, so a validator added twice runs twice.
            this.validators.Add(new Tuple<string, Validator>(name, validator));
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this.disposeLock)
                {
                    if (this.cts != null)
                    {
                        try
                        {
                            // Cancellation comes first so MainLoop sees it at its next check; the
                            // task itself is not awaited, and its reference is simply dropped.
                            this.cts.Cancel();
                        }
                        catch (Exception ex)
                        {
                            log.WarnFormat("Exception signalling cancellation: {0}", ex.Message);
                        }
                    }

                    if (this.mainTask != null)
                    {
                        this.mainTask = null;
                    }

                    if (this.mainChannel != null)
                    {
                        // Each resource is released in its own try, so one failure is logged as a
                        // warning and does not stop the rest.
                        try
                        {
                            ((IClientChannel)this.mainChannel).Dispose();
                        }
                        catch (Exception ex)
                        {
                            log.WarnFormat("Exception disposing main channel: {0}", ex.Message);
                        }

                        this.mainChannel = null;
                    }

                    if (this.clientFactory != null)
                    {
                        try
                        {
                            this.clientFactory.Dispose();
                        }
                        catch (Exception ex)
                        {
                            log.WarnFormat("Exception disposing client factory: {0}", ex.Message);
                        }

                        this.clientFactory = null;
                    }

                    if (this.cts != null)
                    {
                        try
                        {
                            this.cts.Dispose();
                        }
                        catch (Exception ex)
                        {
                            log.WarnFormat("Exception disposing cancellation token: {0}", ex.Message);
                        }

                        this.cts = null;
                    }
                }
            }
        }

        public override bool Equals(object obj)
        {
            IPropertyBag other = obj as IPropertyBag;
            
            if (other == null)
            {
                return false;
            }

            // Delegates to Equals(IPropertyBag), so equality rests on Reference; GetHashCode
            // hashes the same Guid to stay consistent with it.
            return this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.Reference.GetHashCode();
        }

        private void GetAllCurrentPropertiesFromServer()
        {
            try
            {
                // Each object the server lists is registered through OnPropertyAdded. On failure
                // the exception is logged, with the inner message when there is one, and rethrown.
                // This faults MainLoop and so makes the constructor throw.
                PropertyObjectInfo[] availableObjects = this.mainChannel.GetAvailableObjects(this.accessTokenId, "false");
                foreach (PropertyObjectInfo s in availableObjects)
                {
                    this.OnPropertyAdded(s);
                }
            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                {
                    log.ErrorFormat(
                        "[PropertyBagWebClientJSON ({0})] Exception getting available objects at start, {1}",
                        this.ownerId,
                        ex.Message);
                }
                else
                {
                    log.ErrorFormat(
                       "[PropertyBagWebClientJSON ({0})] Exception getting available objects at start, {1} ({2})",
                       this.ownerId,
                       ex.Message,
                       ex.InnerException.Message);
                }

                throw;
            }
        }

        private void MainLoop(object state)
        {
            ManualResetEventSlim threadRunningEvent = (ManualResetEventSlim)state;
            CancellationToken localToken = this.cts.Token;
            string task = this.Name;

            // Runs before the event is set, so the constructor waits for this initial load; an
            // exception here ends the task before polling starts.
            this.GetAllCurrentPropertiesFromServer();

            threadRunningEvent.Set();
            int retryCount = 0;

            IPropertyBagContractJSON mainChannel = null;

            try
            {
                // Events are polled on a channel of its own, separate from mainChannel; it is
                // disposed when the loop ends.
                mainChannel = this.clientFactory.CreateChannel();

                while (!localToken.IsCancellationRequested)
                {
                    try
                    {
                        // Each call waits on the server for up to TIMEOUT_STRING. Cancellation is
                        // checked again afterwards, so a batch that arrives during Dispose is not
                        // processed.
                        PropertyBagEventArgsBase[] newEvents = mainChannel.GetEvents(this.accessTokenId, TIMEOUT_STRING);
                        if (localToken.IsCancellationRequested)
                        {
                            break;
                        }

                        this.ProcessNewEvents(newEvents);
                        // A successful batch resets the count, so only consecutive failures add
                        // up.
                        retryCount = 0;
                    }
                    catch (PropertyBagEventHandlingException ex)
                    {
                        // retryCount is compared before it is incremented. Failures one to eleven
                        // see 0 to 10, which is not above 10, so each of them disposes the channel
                        // and opens a fresh one. The twelfth consecutive failure sees 11 and ends
                        // the loop.
                        if (retryCount++ > PropertyBagWebClientJSON.RETRY_COUNT)
                        {
                            log.Error(ex.Message);
                            break;
                        }
                        else
                        {
                            log.Warn(ex.Message);

                            try
                            {
                                ((IClientChannel)mainChannel).Dispose();
                            }
                            catch
                            {
                            }

                            // The factory is read into a local because Dispose may null the field;
                            // when it is gone, the channel is not replaced.
                            IWebChannelFactory<IPropertyBagContractJSON> cf = this.clientFactory;
                            if (cf != null)
                            {
                                mainChannel = cf.CreateChannel();
                            }
                        }
                    }
                    catch (EndpointNotFoundException)
                    {
                        // A missing endpoint is not retried and ends the loop at once.
                        log.ErrorFormat(
                            CultureInfo.InvariantCulture,
                            "[PropertyBagWebClientJSON ({0})] Could not find the remote endpoint.",
                            this.ownerId);
                        break;
                    }
                }
            }
            catch (CommunicationObjectAbortedException)
            {
                // normal process
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop after logging, and from then on no events
                // reach the dictionary or subscribers.
                log.ErrorFormat("Exception in main loop: {0}", ex.Message);
            }

            // The polling channel is disposed however the loop ended, and errors from that are
            // ignored.
            if (mainChannel != null)
            {
                try
                {
                    ((IClientChannel)mainChannel).Dispose();
                }
                catch
                {
                }
            }

            log.DebugFormat("Main loop terminating: {0}", task);
        }

        private void OnPropertyAdded(PropertyObjectInfo info)
        {
            PropertyObjectManagerClient propertyData = null;

            // A manager is built for the five listed retrieval types before the lock is taken. Any
            // other type throws ArgumentException, which ProcessNewEvents wraps as an
            // event-handling failure.
            switch (info.RetrivalType)
            {
                case PropertyObjectStorageType.Static:
                case PropertyObjectStorageType.Dynamic:
                case PropertyObjectStorageType.Notifiable:
                case PropertyObjectStorageType.Cached:
                case PropertyObjectStorageType.ComputedDynamnic:
                    propertyData = new PropertyObjectManagerClient(this, info);
                    break;

                default:
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "The property added is of unknown type ({0})",
                            info.RetrivalType));
            }

            bool p = false;

            lock (this.syncObject)
            {
                // A path that is already present stays as it is here. It is refreshed afterwards
                // through OnPropertyChanged, outside the lock, so a repeated PropertyAdded acts as
                // an info update.
                if (!this.properties.ContainsKey(info.FullPath))
                {
                    this.properties.Add(info.FullPath, propertyData);
                    p = true;
                }
            }

            // in case the now updated property needs updating
            if (!p)
            {
                this.OnPropertyChanged(info);
            }
        }

        private void OnPropertyBagCollectionChanged(PropertyCollectionChangedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the check and the call cannot leave a null delegate to invoke.
            EventHandler<PropertyCollectionChangedEventArgs> ch = this.CollectionChanged;
            if (ch != null)
            {
                ch(this, e);
            }
        }

        private void OnPropertyBagPropertyChanged(PropertyObjectChangedEventArgs e)
        {
            // Handlers run on the calling thread, which for server events is the MainLoop thread.
            EventHandler<PropertyObjectChangedEventArgs> ch = this.PropertyChanged;
            if (ch != null)
            {
                ch(this, e);
            }
        }

        private void OnPropertyChanged(PropertyObjectInfo info)
        {
            PropertyPath path = info.FullPath;
            PropertyObject existingPropertyObject;

            // The stored value is saved first because replacing the manager discards it, and it is
            // put back on the new manager at the end. An unregistered path throws
            // KeyNotFoundException here.
            lock (this.syncObject)
            {
                existingPropertyObject = this.properties[path].PropertyObject;
            }

            // Remove then add because it is easier to perform a lock
            this.OnPropertyRemoved(info);
            // With the path removed just before, OnPropertyAdded finds it absent and inserts it
            // instead of calling back into this method.
            this.OnPropertyAdded(info);

            PropertyObjectManagerClient newProperty;
            lock (this.syncObject)
            {
                newProperty = this.properties[path];
            }

            // The saved object may be null when nothing had been fetched yet, and is passed on as
            // it is.
            newProperty.SetPropertyObject(existingPropertyObject, true);
        }

        private void OnPropertyRemoved(PropertyObjectInfo info)
        {
            lock (this.syncObject)
            {
                // Removing an absent path has no effect, so a repeated PropertyRemoved changes
                // nothing.
                this.properties.Remove(info.FullPath);
            }
        }

        /// <summary>
        /// The new PropertyObject created by the event
        /// </summary>
        /// <param name="newValue">The value received in the event</param>
        private void OnPropertyValueChanged(PropertyObject newValue)
        {
            PropertyObjectManagerClient existingValue;
            lock (this.syncObject)
            {
                // An unknown path throws KeyNotFoundException; the new object is stored outside
                // the lock.
                existingValue = this.properties[newValue.FullPath];
            }

            existingValue.SetPropertyObject(newValue, true);
        }

        private void ProcessNewEvents(PropertyBagEventArgsBase[] newEvents)
        {
            PropertyBagEventArgsBase currentEvent = null;
            // Add and remove events are gathered here and raised together as one CollectionChanged
            // after the whole batch. Property events are raised one by one as they are handled.
            List<PropertyChangedEventArgs> collectionChangedEvents =
                new List<PropertyChangedEventArgs>();

            try
            {
                foreach (PropertyBagEventArgsBase e in newEvents)
                {
                    currentEvent = e;

                    // Each event is tested against both argument types, so the two checks below
                    // are independent of each other.
                    PropertyChangedEventArgs propertyChangedEvent = e as PropertyChangedEventArgs;
                    if (propertyChangedEvent != null)
                    {
                        collectionChangedEvents.Add(propertyChangedEvent);
                        switch (propertyChangedEvent.ChangeType)
                        {
                            case PropertyCollectionChangeType.PropertyAdded:
                                {
                                    // State is cast with as, so a State that is not a
                                    // PropertyObjectInfo gives null, and the exception that
                                    // follows is wrapped below.
                                    PropertyObjectInfo propertyObjectInfo = e.State as PropertyObjectInfo;
                                    this.OnPropertyAdded(propertyObjectInfo);
                                    break;
                                }

                            case PropertyCollectionChangeType.PropertyRemoved:
                                {
                                    PropertyObjectInfo propertyObjectInfo = e.State as PropertyObjectInfo;
                                    this.OnPropertyRemoved(propertyObjectInfo);
                                    break;
                                }
                        }
                    }

                    PropertyObjectChangedEventArgs propertyObjectChangedEvent = e as PropertyObjectChangedEventArgs;
                    if (propertyObjectChangedEvent != null)
                    {
                        switch (propertyObjectChangedEvent.ChangeType)
                        {
                            case PropertyObjectChangeType.PropertyValueChanged:
                                {
                                    // An event may carry a full PropertyObject or just a raw
                                    // value. A raw value is wrapped in a new PropertyObject with
                                    // the next change reference from PropertyObjectManager and the
                                    // local time.
                                    PropertyObject newValue = e.State as PropertyObject;
                                    if (newValue == null)
                                    {
                                        newValue = new PropertyObject(
                                            e.FullPath,
                                            e.State,
                                            PropertyObjectManager.NextRef(),
                                            DateTime.Now);
                                    }

                                    // The manager is updated before subscribers are told of the
                                    // change.
                                    this.OnPropertyValueChanged(newValue);
                                    this.OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChangedEvent));
                                    break;
                                }

                            case PropertyObjectChangeType.PropertyInfoChanged:
                                {
                                    PropertyObjectInfo info = e.State as PropertyObjectInfo;
                                    this.OnPropertyChanged(info);
                                    this.OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChangedEvent));
                                    break;
                                }

                            case PropertyObjectChangeType.WriteCollectionApplied:
                                {
                                    // Nothing changes locally; the event is only passed on to
                                    // subscribers.
                                    this.OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChangedEvent));
                                    break;
                                }
                        }
                    }
                }

                // No CollectionChanged is raised for a batch without add or remove events, and a
                // failure partway through the batch skips it entirely.
                if (collectionChangedEvents.Count > 0)
                {
                    this.OnPropertyBagCollectionChanged(new PropertyCollectionChangedEventArgs(collectionChangedEvents));
                }
            }
            catch (EndpointNotFoundException)
            {
                // EndpointNotFoundException passes through unchanged, so MainLoop stops instead of
                // retrying.
                throw;
            }
            catch (Newtonsoft.Json.JsonSerializationException jsonEx)
            {
                // JSON parsing problems and every other exception, including those thrown by
                // subscribers, become a PropertyBagEventHandlingException naming the event being
                // handled. MainLoop counts these towards its retry limit.
                string exceptionMessage = string.Format(
                   CultureInfo.InvariantCulture,
                   "[PropertyBagWebClientJSON ({0})] Exception parsing the incoming event, {1}: {2}",
                   this.ownerId,
                   currentEvent,
                   jsonEx.Message);
                throw new PropertyBagEventHandlingException(exceptionMessage, jsonEx);
            }
            catch (Exception ex)
            {
                string exceptionMessage = string.Format(
                   CultureInfo.InvariantCulture,
                   "[PropertyBagWebClientJSON ({0})] Exception thrown while handling the incoming event, {1}: {2}",
                   this.ownerId,
                   currentEvent,
                   ex.Message);
                throw new PropertyBagEventHandlingException(exceptionMessage, ex);
            }
        }
    }
}
