using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
	/// <summary>
	/// Manages a property bag for those properties we are observing on another client
	/// </summary>
	internal class PropertyBagCollectionEntry : IDisposable
	{
		#region Private Fields

		/// <summary>
		/// The access token that we are operating on behalf of
		/// </summary>
		private readonly AccessTokenInfo accessTokenInfo;

		/// <summary>
		/// The propertybag we are managing
		/// </summary>
		private IPropertyBag propertyBag;

		/// <summary>
		/// The queue of events for property bag
		/// </summary>
		private PropertyChangedEventQueue eventQueue;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a propertybag entry
		/// </summary>
		/// <param name="accessTokenInfo">the access token we are operating on behalf of</param>
		/// <param name="propertyBag">the property bag to manage</param>
		private PropertyBagCollectionEntry
		(AccessTokenInfo accessTokenInfo
		, IPropertyBag propertyBag
		)
		{
			this.accessTokenInfo = accessTokenInfo;
			// The queue must exist before PropertyBag is assigned, because the setter subscribes
			// handlers that enqueue into it, and a change raised right after subscribing would
			// otherwise find no queue.
			eventQueue = new PropertyChangedEventQueue(accessTokenInfo, propertyBag.Name);
			PropertyBag = propertyBag;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Indicates someone has read our properties
		/// </summary>
		public void Accessed()
		{
			accessTokenInfo.Accessed();
		}

		/// <summary>
		/// Creates a property bag entry
		/// </summary>
		/// <param name="accessTokenInfo">The access token for the client that created the property bag</param>
		/// <param name="propertyBag">The property bag</param>
		/// <returns>The property bag entry</returns>
		public static PropertyBagCollectionEntry Create
		(AccessTokenInfo accessTokenInfo
		, IPropertyBag propertyBag
		)
		{
			return new PropertyBagCollectionEntry(accessTokenInfo, propertyBag);
		}

		/// <summary>
		/// cleans up our property bag
		/// </summary>
		/// <param name="disposing">indicates we are cleaning up</param>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clearing PropertyBag first unhooks both handlers, so no change event can reach
				// the queue once it is disposed below.
				PropertyBag = null;

				// Null check to handle being disposed more than once
				if (eventQueue != null)
				{
					eventQueue.Dispose();
					eventQueue = null;
				}

				// Indicate someone has read our properties
				accessTokenInfo.Accessed();
			}
		}

		/// <summary>
		/// Indicates that someone wants to know what has changed in our properties.
		/// </summary>
		/// <param name="timeout">the timeout to respond</param>
		/// <param name="cancellationToken">Used to cancel this operation if need be</param>
		/// <returns>A task containing an array of changes</returns>
		public Task<PropertyBagEventArgsBase[]> GetChangesAsync
		(TimeSpan timeout
		, CancellationToken cancellationToken
		)
		{
			Accessed();

			// Waits until at least one change is queued or the timeout passes; a timeout yields an
			// empty array, not null.
			return eventQueue.GetChangesAsync(timeout, cancellationToken);
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// The Property Bag we are managing for the client
		/// </summary>
		public IPropertyBag PropertyBag
		{
			get
			{
				return propertyBag;
			}
			private set
			{
				// Remove the events from the previous property bag
				if (PropertyBag != null)
				{
					PropertyBag.CollectionChanged -= PropertyBag_CollectionChanged;
					PropertyBag.PropertyChanged -= PropertyBag_PropertyChanged;
				}

				// Set the new property
				propertyBag = value;

				// Attach the events to the new property bag
				if (PropertyBag != null)
				{
					// The handlers are attached only to a non-null bag, so assigning null leaves
					// this entry subscribed to nothing.
					PropertyBag.CollectionChanged += PropertyBag_CollectionChanged;
					PropertyBag.PropertyChanged += PropertyBag_PropertyChanged;
				}
			}
		}

		/// <summary>
		/// queues up changes to the collection
		/// </summary>
		/// <param name="sender">The responsible party</param>
		/// <param name="e">What has changed</param>
		private void PropertyBag_CollectionChanged
		(object sender
		, PropertyCollectionChangedEventArgs e
		)
		{
			// Each change in a collection event is queued on its own, so readers see the same flat
			// sequence as for single property changes.
			foreach (var eventArg in e.PropertyChangedEventArgs)
			{
				eventQueue.Enqueue(eventArg);
			}
		}

		/// <summary>
		/// When a property has changed, this adds it to the queue of events
		/// </summary>
		/// <param name="sender">the responsible party</param>
		/// <param name="e">what has changed</param>
		private void PropertyBag_PropertyChanged
		(object sender
		, PropertyObjectChangedEventArgs e
		)
		{
			// Queue up the change
			eventQueue.Enqueue(e);
		}

		/// <summary>
		/// Disposes the object
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
