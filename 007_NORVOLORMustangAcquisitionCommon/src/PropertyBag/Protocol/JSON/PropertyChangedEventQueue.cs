using log4net.Util;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
	/// <summary>
	///		Queue of related property bag events
	/// </summary>
	internal class PropertyChangedEventQueue : IDisposable
	{
		#region Constants
		/// <summary>
		/// The maximum length of our queue
		/// </summary>
		private const int QueueLength_Max = 1000;

		/// <summary>
		/// The length of our queue for when we should start worrying
		/// </summary>
		private const int QueueLength_PreviousLimit = 50;
		#endregion

		#region Static Public Fields

		/// <summary>
		/// Our logger
		/// </summary>
		private readonly static ILog Log
			= LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Private Fields

		/// <summary>
		/// The access token this queue is responsible for
		/// </summary>
		private readonly AccessTokenInfo accessTokenInfo;

		/// <summary>
		/// Name of this queue
		/// </summary>
		private readonly string name;

		/// <summary>
		///  Used to capture only the first time we would have exceeded our preferred length
		/// </summary>
		private bool previousLimitExceededLogged;

		/// <summary>
		/// The queue itself
		/// </summary>
		private readonly List<PropertyBagEventArgsBase> myQueue
			= new List<PropertyBagEventArgsBase>();

		/// <summary>
		/// Manual event signalling we have items in our queue
		/// </summary>
		private ManualResetEventSlim queueHasItemsEvent =
			new ManualResetEventSlim();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a property queue for an access token
		/// </summary>
		/// <param name="accessTokenInfo">The access token this is our queue</param>
		/// <param name="name">the name of this queue</param>
		internal PropertyChangedEventQueue
			(AccessTokenInfo accessTokenInfo
			, string name)
		{
			Log.Info($"[{nameof(PropertyChangedEventQueue)}"
				+ $" {accessTokenInfo} {name}]] Creating");
			this.accessTokenInfo = accessTokenInfo;
			this.name = name;
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Waits for the handle to signal
		/// </summary>
		/// <param name="handle">the resource being waited for</param>
		/// <param name="timeout">the timeout</param>
		/// <param name="cancellationToken">Used to cancel this operation if need be</param>
		/// <returns>a task returning true when the event is signalled or false if timeout</returns>
		private static Task<bool> AwaitWaitHandle
			(WaitHandle handle
			, TimeSpan timeout
			, CancellationToken cancellationToken)
		{
			// Turns a WaitHandle into an awaitable Task without blocking a thread: true when
			// signalled, false on timeout, canceled when the token fires. The wait callback and
			// the cancellation callback can both run, so TrySetResult and TrySetCanceled let
			// whichever runs first win and make the other a no-op. An infinite TimeSpan converts
			// to -1 milliseconds, which the thread pool treats as an unbounded wait.
			TaskCompletionSource<bool> taskCompletionSource =
				new TaskCompletionSource<bool>();

			// Register to wait for the wait handle
			var registeredWaitHandle =
				ThreadPool.RegisterWaitForSingleObject(
					handle,
					(state, timedOut) =>
					{
						// Complete the task
						((TaskCompletionSource<bool>)state).TrySetResult(!timedOut);
					},
					taskCompletionSource,
					(int)timeout.TotalMilliseconds,
					executeOnlyOnce: true);

			// Register to cancel the wait handle if we are canceled
			cancellationToken.Register(
				state =>
				{
					((TaskCompletionSource<bool>)state).TrySetCanceled();
				},
				taskCompletionSource);

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Cleans up our queue
		/// </summary>
		/// <param name="disposing">whether we are cleaning up</param>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				Log.Info($"[{nameof(PropertyChangedEventQueue)}"
					+ $" {accessTokenInfo} {name}] Disposing");
				// Taking the queue lock makes disposal wait for an Enqueue or drain that is in
				// progress.
				lock (myQueue)
				{
					if (queueHasItemsEvent != null)
					{
						queueHasItemsEvent.Dispose();
						queueHasItemsEvent = null;
					}
					myQueue.Clear();
				}
			}
		}

		/// <summary>
		/// Enqueues an eventargs
		/// </summary>
		/// <param name="eventToQueue">A property bag event</param>
		public void Enqueue(PropertyBagEventArgsBase eventToQueue)
		{
			// Every read and write of myQueue and queueHasItemsEvent happens under this lock,
			// because Enqueue runs on the property bag's event thread while GetChangesAsync drains
			// from another thread.
			lock (myQueue)
			{
				// Report a warning when the queue exceeds the limit
				if (!previousLimitExceededLogged
					&& myQueue.Count == QueueLength_PreviousLimit)
				{
					// The previous-limit message is logged once per queue, on the enqueue that
					// finds exactly 50 items waiting. The flag is never reset, so later crossings
					// stay silent. Functional-test components log at Info and all others at Warn.
					if (accessTokenInfo.AccessToken.Descriptor.ComponentType
						== ComponentType.FunctionalTest)
					{
						Log.InfoExt(()
						=> $"[{nameof(PropertyChangedEventQueue)}"
						+ $" {accessTokenInfo} {name}]"
						+ " Enqueuing event when over previous limit."
						+ $"  Would have discared event: {myQueue[0]}");
					}
					else
					{
						Log.WarnExt(()
						=> $"[{nameof(PropertyChangedEventQueue)}"
						+ $" {accessTokenInfo} {name}]"
						+ " Enqueuing event when over previous limit."
						+ $"  Would have discared event: {myQueue[0]}");
					}
					previousLimitExceededLogged = true;
				}
				// The oldest event is dropped only when the count is already above 1000. At 1000
				// the add still goes through, so the list settles at 1001 items, and each later
				// add first drops the oldest one.
				if (myQueue.Count > QueueLength_Max)
				{
					if (accessTokenInfo.AccessToken.Descriptor.ComponentType
						== ComponentType.FunctionalTest)
					{
						Log.InfoExt(()
						=> $"[{nameof(PropertyChangedEventQueue)}"
						+ $" {accessTokenInfo} {name}]"
						+ " Enqueuing event when over max limit."
						+ $"  Discarding event: {myQueue[0]}");
					}
					else
					{
						Log.WarnExt(()
						=> $"[{nameof(PropertyChangedEventQueue)}"
						+ $" {accessTokenInfo} {name}]"
						+ " Enqueuing event when over max limit."
						+ $"  Discarding event: {myQueue[0]}");
					}
					myQueue.RemoveAt(0);
				}
				// The as cast gives null for any type other than PropertyObjectChangedEventArgs,
				// so only WriteCollectionApplied changes get an individual log line.
				if ((eventToQueue as PropertyObjectChangedEventArgs)?.ChangeType
					== PropertyObjectChangeType.WriteCollectionApplied)
				{
					Log.Info($"[{nameof(PropertyChangedEventQueue)}"
						+ $" {accessTokenInfo} {name}] Enqueuing event:"
						+ $" {eventToQueue}");
				}
				myQueue.Add(eventToQueue);
				// The event is set after the add and inside the lock, so a woken reader always
				// finds the item.
				queueHasItemsEvent.Set();
			}
		}

		/// <summary>
		/// Used to asynchronously get modified properties
		/// </summary>
		/// <param name="timeout">The timeout to wait</param>
		/// <param name="cancellationToken">Used to cancel this operation if need be</param>
		/// <returns>an array of changes</returns>
		public async Task<PropertyBagEventArgsBase[]> GetChangesAsync
			(TimeSpan timeout
			, CancellationToken cancellationToken)
		{
			// Wait for our queue to have items
			bool hasItems = await AwaitWaitHandle(
				queueHasItemsEvent.WaitHandle,
				timeout,
				cancellationToken);

			// On timeout this is false. Cancellation surfaces as a canceled task from the await
			// and never reaches this point.
			if (hasItems)
			{
				PropertyBagEventArgsBase[] eventsToReturn;

				// Return our items and clear our queue
				lock (myQueue)
				{
					// Copying, clearing and resetting under one lock hands each event to exactly
					// one reader, and an Enqueue cannot set the event between the clear and the
					// reset. If two readers wake on the same signal, the second one gets an empty
					// array.
					eventsToReturn = myQueue.ToArray();
					myQueue.Clear();

					// Reset the event so that we wait for items again
					queueHasItemsEvent.Reset();
				}

				return eventsToReturn;
			}
			else
			{
				// A timeout returns an empty array, never null.
				return new
					PropertyBagEventArgsBase[0];
			}
		}

		/// <summary>
		/// Cleans up our event queue
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
