/*
 * Turns a bag's WriteCollectionApplied event for one change-reference Guid into a Task<bool> that
 * completes with true.
 */
using System;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    internal class WriteCollectionChangedAwaiter : IDisposable
    {
        private TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        private IPropertyBag bag;

        private Guid writeCollectionToken;

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue = false;

        public WriteCollectionChangedAwaiter(IPropertyBag bag, Guid token)
        {
            this.bag = bag;
            this.writeCollectionToken = token;

            // The handler is attached in the constructor, so the bag keeps this instance
            // subscribed until Dispose removes the handler.
            this.bag.PropertyChanged += this.Bag_PropertyChanged;
        }

        public Task<bool> TheTask
        {
            get
            {
                return this.tcs.Task;
            }
        }

        private void Bag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            if (e.ChangeType == PropertyObjectChangeType.WriteCollectionApplied)
            {
                // For WriteCollectionApplied events, the State is assumed to be a
                // CollectionChangeReference. Any other State type throws an InvalidCastException
                // here.
                var reference = (CollectionChangeReference)e.State;

                if (reference.Reference == this.writeCollectionToken)
                {
                    // Applied events for other write collections are ignored, so TheTask stays
                    // pending until the matching Guid arrives.
                    this.tcs.SetResult(true);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.bag.PropertyChanged -= this.Bag_PropertyChanged;

                    // A task that is still pending is canceled on disposal, so anything awaiting
                    // TheTask ends instead of waiting forever.
                    if (!tcs.Task.IsCompleted)
                    {
                        tcs.SetCanceled();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
