/*
 * Keeps one property bag per access token and turns each bag's change events into a queue that
 * clients drain by long polling. Add wraps the bag in an entry that subscribes to the bag's
 * events, and every event raised afterwards lands in that entry's queue. GetChangesAsync finds the
 * entry by the token id string, waits until the queue has items or the timeout passes, and then
 * returns and clears everything queued. Remove disposes the entry, which detaches its handlers,
 * before dropping it from the map. Lookups by TryGet, polls and entry disposal all mark the token
 * info as accessed.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel.Channels;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON {
   public class PropertyBagCollection {

      /// <summary>
      /// Keyed by access token id as a string; every access to this map is locked.
      /// </summary>
      private Dictionary<string, PropertyBagEntry> collection = new Dictionary<string, PropertyBagEntry>();


      /// <summary>
      /// Keys the entry by TokenId.ToString(), the same string form TryGet and GetChangesAsync
      /// expect. Dictionary.Add throws ArgumentException if that token id is already registered.
      /// </summary>
      public void Add(AccessTokenInfo accessTokenInfo, IPropertyBag bag) {
         if (accessTokenInfo == null) {
            throw new System.ArgumentNullException("accessTokenInfo");
         }

         if (bag == null) {
            throw new System.ArgumentNullException("bag");
         }

         string id = accessTokenInfo.AccessToken.TokenId.ToString();
         lock (collection) {
            collection.Add(id, PropertyBagEntry.Create(accessTokenInfo, bag));
         }
      }

      /// <summary>
      /// An unknown id returns false with bag set to null. A hit returns the bag and marks the
      /// token info as accessed.
      /// </summary>
      public bool TryGet(string id, out IPropertyBag bag) {
         lock (collection) {
            PropertyBagEntry entry;
            if (collection.TryGetValue(id, out entry)) {
               bag = entry.bag;
               entry.accessTokenInfo.Accessed();
               return true;
            }
            else {
               bag = null;
               return false;
            }
         }
      }

      public void Remove(AccessTokenInfo accessTokenInfo) {
         if (accessTokenInfo == null) {
            throw new System.ArgumentNullException("accessTokenInfo");
         }

         // Uses the same id string that Add used for this token.
         string id = accessTokenInfo.AccessToken.TokenId.ToString();

         lock (collection) {
            // The indexer throws KeyNotFoundException for a token that was never added or was
            // already removed. Dispose runs before Remove, so the bag's handlers are detached and
            // the queue's wait event is released while the entry is still reachable only under the
            // lock.
            collection[id].Dispose();
            collection.Remove(id);
         }
      }
      public Task<PropertyBagEventArgsBase[]> GetChangesAsync(string id, TimeSpan timeout, CancellationToken cancellationToken) {
         // Reads under the lock and throws for unknown ids; the poll also counts as access on
         // the token info.
         lock (collection) {
            // Only the lookup and the start of the wait run under the lock. The returned task
            // completes later, outside it, so a long poll does not hold up Add, TryGet or Remove
            // for other tokens.
            return collection[id].GetChangesAsync(timeout, cancellationToken);
         }
      }

      /// <summary>
      /// Pending events for one bag, with a manual-reset event that is set while the list holds
      /// items. Adding, draining and setting or resetting the event all happen under the list lock,
      /// so the event state matches the list.
      /// </summary>
      private class PropertyChangedEventQueue : IDisposable {
         private const int MaxQueueLength = 50;

         List<PropertyBagEventArgsBase> myQueue = new List<PropertyBagEventArgsBase>();

         ManualResetEventSlim queueHasItemsEvent = new ManualResetEventSlim();

         public void Enqueue(PropertyChangedEventArgs evt) {
            lock (myQueue) {
               myQueue.Add(evt);
               queueHasItemsEvent.Set();
            }
         }
         public void Enqueue(PropertyObjectChangedEventArgs evt) {
            lock (myQueue) {
               // If more than 50 events are already queued, the oldest is dropped before adding. A
               // run of these events therefore leaves at most 51 queued, e.g. 51 queued → drop one
               // → add → 51.
               if (myQueue.Count > MaxQueueLength) {
                  myQueue.RemoveAt(0);
               }
               myQueue.Add(evt);
               queueHasItemsEvent.Set();
            }
         }

         [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "registeredHandle", Justification = "Ignore for now")]
         private static Task<bool> AwaitWaitHandle(WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken) {
            var result = new TaskCompletionSource<bool>();
            // Waits on a pool thread, once only, instead of blocking the caller. The callback
            // completes the task with true when the handle is signaled and false when the timeout
            // in milliseconds passes; for a 30 s timeout the wait is 30000 ms.
            System.Threading.RegisteredWaitHandle registeredHandle = ThreadPool.RegisterWaitForSingleObject(handle,
               (state, timedOut) =>
               ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
               result,
               (int)timeout.TotalMilliseconds,
               true);
            // Cancellation marks the task canceled, so the awaiting caller gets a
            // TaskCanceledException. TrySet lets whichever of signal, timeout or cancellation
            // comes first decide the result.
            cancellationToken.Register(state => ((TaskCompletionSource<bool>)state).TrySetCanceled(), result);
            return result.Task;
         }
         public async Task<PropertyBagEventArgsBase[]> GetChangesAsync(TimeSpan timeout, CancellationToken cancellationToken) {

            // True means the event was set, so at least one item was queued when the wait ended.
            if (await AwaitWaitHandle(this.queueHasItemsEvent.WaitHandle, timeout, cancellationToken)) {
               PropertyBagEventArgsBase[] retval;
               lock (myQueue) {
                  retval = myQueue.ToArray();
                  myQueue.Clear();
                  // Copy, clear and reset happen under the same lock as Enqueue, so an event added
                  // after the copy sets the event again and is not lost.
                  queueHasItemsEvent.Reset();
               }
               return retval;
            }
            else {
               // On timeout the caller gets an empty array rather than null.
               return new PropertyBagEventArgsBase[0];
            }
         }


         public void Dispose() {
            if (queueHasItemsEvent != null) {
               queueHasItemsEvent.Dispose();
               queueHasItemsEvent = null;
            }

         }
      }



      /// <summary>
      /// Ties a bag to its token info and its event queue. Creating an entry subscribes to the
      /// bag's events and Dispose unsubscribes, so an entry must be disposed to stop it from
      /// receiving events.
      /// </summary>
      private class PropertyBagEntry : IDisposable {
         public IPropertyBag bag;

         public AccessTokenInfo accessTokenInfo;

         PropertyChangedEventQueue eventQueue = new PropertyChangedEventQueue();

         public PropertyBagEntry(AccessTokenInfo accessTokenInfo, IPropertyBag bag) {
            bag.CollectionChanged += this.CollectionChanged;
            bag.PropertyChanged += this.PropertyChanged;

            this.bag = bag;
            this.accessTokenInfo = accessTokenInfo;
         }




         public static PropertyBagEntry Create(AccessTokenInfo accessTokenInfo, IPropertyBag bag) {
            return new PropertyBagEntry(accessTokenInfo, bag);
         }



         private void CollectionChanged(object sender, PropertyCollectionChangedEventArgs e) {
            // A collection change carries several property events; each is queued separately, so a
            // poll returns them one by one, in order.
            foreach (var evt in e.PropertyChangedEventArgs) {
               eventQueue.Enqueue(evt);
            }
         }

         private void PropertyChanged(object sender, PropertyObjectChangedEventArgs e) {
            eventQueue.Enqueue(e);
         }


         public void Dispose() {
            bag.CollectionChanged -= this.CollectionChanged;
            bag.PropertyChanged -= this.PropertyChanged;

            if (eventQueue != null) {
               eventQueue.Dispose();
               eventQueue = null;
            }
            // Disposal counts as an access on the token info, as polls and lookups do.
            this.accessTokenInfo.Accessed();
         }

         public Task<PropertyBagEventArgsBase[]> GetChangesAsync(TimeSpan timeout, CancellationToken cancellationToken) {
            this.accessTokenInfo.Accessed();

            return eventQueue.GetChangesAsync(timeout, cancellationToken);
         }
      }
   }
}
