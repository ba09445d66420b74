/*
 * Serves chart points from a locking observable collection and raises DataChanged when the
 * collection or the per-point selection flags change. Collection changes and selection updates
 * both go through OnUpdateReceived into a subject throttled at 500 ms and observed on the
 * dispatcher of the collection given to the constructor, which then calls RaiseDataChanged.
 * SuspendUpdate and ResumeUpdate hold back DataChanged: while suspended, changes only set
 * collectionChanged, and resuming sends one update. Selection follows SelectedData batches
 * filtered by DataLayerId, with flagged items tracked so they can be cleared later. Each drawing
 * pass snapshots the collection under its read lock and, when disposed, stores sorted screen
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    public class CustomObservableDataSource<T> : IPointDataSource, IDisposable
    {
        private ILockingObservableCollection<T> collection;
        private Func<T, Point> xyMapping;
        private ILockingObservableCollection<T> selectedData;
        private HashSet<IAssociateDataPointWithId> localSelectedPlotPoints;
        /// <summary>
        /// Records that a change arrived while updates were suspended, so ResumeUpdate knows to
        /// request an update.
        /// </summary>
        private bool collectionChanged = false;
        /// <summary>
        /// Starts true, so DataChanged can be raised until SuspendUpdate is called.
        /// </summary>
        private bool updatesEnabled = true;
        private bool isSelectionEnabled;
        private Subject<Unit> updateScheduler;
        private IDisposable updateSubscription;
        private IDisposable selectedCollectionSubscription;
        private bool isDisposed;

        /// <summary>
        /// Dispatcher.CurrentDispatcher is the constructing thread's dispatcher; the new collection
        /// carries it, and the throttled RaiseDataChanged calls are observed on it too.
        /// </summary>
        public CustomObservableDataSource(Func<T, Point> xyMapping, Guid layerId)
            : this(new LockingObservableCollection<T>(Dispatcher.CurrentDispatcher), xyMapping, layerId)
        {
        }

        public CustomObservableDataSource(ILockingObservableCollection<T> collection, Func<T, Point> xyMapping, Guid layerId)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // The subject must exist before Collection is assigned, because the setter calls
            // OnUpdateReceived. The dispatcher is taken from this constructor's collection;
            // assigning Collection later does not change it.
            updateScheduler = new Subject<Unit>();
            updateSubscription = updateScheduler.ThrottleResponsive(TimeSpan.FromMilliseconds(500d))
                                                    .ObserveOn(collection.Dispatcher)
                                                    .Subscribe(_ => RaiseDataChanged());
            
            SetXYMapping(xyMapping);
            Collection = collection;
            DataLayerId = layerId;
            ScreenPositions = new List<DataPointScreenPosition<T>>();
            localSelectedPlotPoints = new HashSet<IAssociateDataPointWithId>();
        }

        /// <summary>
        /// Raised from RaiseDataChanged on the dispatcher's thread, and not while updates are
        /// suspended.
        /// </summary>
        public event EventHandler DataChanged;

        public IPointEnumerator GetEnumerator(DependencyObject context)
        {
            // Runs when the iterator is disposed: positions (4,7), (1,3), (4,2) are stored ordered
            // by X, then Y, as (1,3), (4,2), (4,7).
            Action<IList<Tuple<T, Point>>> iterationCompleteAction = newScreenPositions =>
            {
                ScreenPositions = newScreenPositions
                    .Select(p => new DataPointScreenPosition<T>(p.Item1, p.Item2))
                    .OrderBy(p => p.ScreenPosition.X)
                    .ThenBy(p => p.ScreenPosition.Y)
                    .ToList();
            };
            // Reads the IsSelected flag that RefreshSelectedIds and the batch handler set on items
            // of this layer.
            Func<T, bool> selectedMappingFunc = t => (t as IAssociateDataPointWithId).IsSelected;

            ObservableIterator iterator = new ObservableIterator(this, iterationCompleteAction, selectedMappingFunc);
            return iterator;
        }

        /// <summary>
        /// Changing the id does not touch existing flags; the new id applies from the next batch or
        /// refresh.
        /// </summary>
        public Guid DataLayerId { get; set; }

        public ILockingObservableCollection<T> SelectedData
        {
            get=> selectedData;
            set
            {
                if (value != selectedData)
                {
                    // The old subscription is disposed first, so batches from a replaced selection
                    // collection stop arriving.
                    if (selectedCollectionSubscription != null)
                    {
                        selectedCollectionSubscription.Dispose();
                        selectedCollectionSubscription = null;
                    }

                    selectedData = value;
                    if (selectedData!=null)
                    {
                        // Changes are gathered over 100 ms windows and delivered together as a
                        // list of batches.
                        selectedCollectionSubscription = selectedData.FromCollectionChangedToAccumulatingCollectionChanged()
                                                                     .AccumulateCollectionChanged(TimeSpan.FromMilliseconds(100))
                                                                     .Subscribe(ea =>
                                                                                {
                                                                                    HandleConsolidatedSelectionEvents(ea);
                                                                                });
                    }
                    // Clears this source's old flags, then marks matching items in the new
                    // collection; when the value is null, only the clearing happens.
                    RefreshSelectedIds();
                }
            }
        }

        /// <summary>
        /// Holds the positions of the last completed drawing pass and starts empty.
        /// </summary>
        internal IList<DataPointScreenPosition<T>> ScreenPositions { get; private set; }

        public ILockingObservableCollection<T> Collection
        {
            get => collection;
            set
            {
                // Null is rejected before the equality check, so the source always has a
                // collection to enumerate.
                if (value == null)
                {
                    throw new InvalidOperationException("Collection should not be set to null.");
                }
                if (value != collection)
                {
                    // The handler moves from the old collection to the new one, so only the
                    // current collection triggers updates.
                    if (collection != null)
                    {
                        collection.CollectionChanged -= OnCollectionChanged;
                    }
                    collection = value;
                    collection.CollectionChanged += OnCollectionChanged;

                    // Requests a redraw so the chart picks up the new items, subject to the 500 ms
                    // throttle.
                    OnUpdateReceived();
                }
            }
        }

        public bool IsSelectionEnabled
        {
            get=> isSelectionEnabled;
            set
            {
                if (value != isSelectionEnabled)
                {
                    isSelectionEnabled = value;
                    RefreshSelectedIds();
                }
            }
        }

        /// <summary>
        /// Iterators capture the mapping when they are created, so a new mapping applies from the
        /// next GetEnumerator call.
        /// </summary>
        public void SetXYMapping(Func<T, Point> xyMapping)
        {
            if (xyMapping == null)
            {
                throw new ArgumentNullException("xyMapping");
            }
            this.xyMapping = xyMapping;
        }

        /// <summary>
        /// While suspended, collection changes only set a flag. Requests already queued still reach
        /// RaiseDataChanged, which sets the same flag instead of raising the event.
        /// </summary>
        public void SuspendUpdate()
        {
            updatesEnabled = false;
        }

        public void ResumeUpdate()
        {
            updatesEnabled = true;
            // An update is requested only if something arrived while suspended, and it still
            // passes through the throttle.
            if (collectionChanged)
            {
                collectionChanged = false;
                OnUpdateReceived();
            }
        }

        public void ResumeUpdateAsync(Dispatcher dispatcher)
        {
            // Dispatcher.Invoke runs ResumeUpdate on the dispatcher's thread and returns once it
            // has run.
            dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => 
            { 
                ResumeUpdate(); 
            }));
        }

        private void OnUpdateReceived()
        {
            // After Dispose the subject is null, so change notifications no longer queue anything.
            if (updateScheduler != null)
            {
                updateScheduler.OnNext(Unit.Default);
            }
        }

        private void RaiseDataChanged()
        {
            var handler = DataChanged;
            // With no handler and updates enabled, the request is dropped; while suspended it is
            // remembered for ResumeUpdate.
            if (handler != null && updatesEnabled)
            {
                handler(this, EventArgs.Empty);
            }
            else if (!updatesEnabled)
            {
                collectionChanged = true;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // While suspended, no signal is queued; the flag makes ResumeUpdate send one update
            // for all the changes that arrived.
            if (updatesEnabled)
            {
                OnUpdateReceived();
            }
            else
            {
                collectionChanged = true; 
            }
        }

        /// <summary>
        /// Walks a snapshot of the collection, mapping items to points, reporting selection flags
        /// and collecting screen positions that are handed over on Dispose.
        /// </summary>
        private class ObservableIterator : IPointSelectionEnumerator
        {
            private readonly IEnumerator<T> enumerator;
            private readonly Func<T, Point> xyMapping;
            private readonly Func<T, bool> selectionStateMapping;
            private readonly Action<IList<Tuple<T, Point>>> onIterationComplete;

            public IList<Tuple<T, Point>> NewScreenPositions { get; private set; }

            public ObservableIterator(
                CustomObservableDataSource<T> dataSource,
                Action<IList<Tuple<T, Point>>> onIterationComplete,
                Func<T, bool> selectionStateMapping)
            {
                IList<T> data;
                // The copy is taken under the collection's read lock, so the pass enumerates a
                // private list instead of the shared collection.
                using (dataSource.collection.ReadLock)
                {
                    data = dataSource.collection.ToList();
                }
                this.enumerator = data.GetEnumerator();
                this.xyMapping = dataSource.xyMapping;
                this.selectionStateMapping = selectionStateMapping;
                this.onIterationComplete = onIterationComplete;
                this.NewScreenPositions = new List<Tuple<T, Point>>();
            }

            public bool MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            public void GetCurrent(ref Point p)
            {
                p = this.xyMapping(this.enumerator.Current);
            }

            public void ApplyMappings(DependencyObject target)
            {
            }

            public bool CurrentPointIsSelected()
            {
                return this.selectionStateMapping(this.enumerator.Current);
            }

            public void AddScreenPosition(Point screenPosition)
            {
                // Pairs the current item with its position; the list only leaves the iterator when
                // it is disposed.
                this.NewScreenPositions.Add(new Tuple<T, Point>(this.enumerator.Current, screenPosition));
            }

            public void Dispose()
            {
                // The collected list is handed over even when empty, so a pass that records no
                // positions leaves ScreenPositions empty.
                if (this.onIterationComplete != null)
                {
                    this.onIterationComplete(this.NewScreenPositions);
                }

                this.enumerator.Dispose();
                GC.SuppressFinalize(this);
            }
        }

        private void HandleConsolidatedSelectionEvents(IList<AccumulatedCollectionChangedEvents<IAssociateDataPointWithId>> consecutiveActions)
        {
            // While selection is off the whole list is ignored; turning it on rebuilds the flags
            // through RefreshSelectedIds.
            if (IsSelectionEnabled)
            {
                bool updateRequired = false;
                foreach (var plotData in consecutiveActions)
                {
                    switch (plotData.Action)
                    {
                        case CollectionChangedAction.Add:
                            // Only items of this layer are flagged: with DataLayerId A and added
                            // items of layers A and B, only the A item gets IsSelected set and is
                            // tracked.
                            var addedPlotPoints = plotData.Collection.Where(p => p.DataLayerGuid == DataLayerId);
                            foreach (var addedPlotPoint in addedPlotPoints)
                            {
                                addedPlotPoint.IsSelected = true;
                                localSelectedPlotPoints.Add(addedPlotPoint);
                                updateRequired = true;
                            }
                            break;
                        case CollectionChangedAction.Remove:
                            // Matching items get their flag cleared and leave the tracked set, so
                            // a later refresh does not clear them twice.
                            var removedIds = plotData.Collection.Where(p => p.DataLayerGuid==DataLayerId).Cast<T>().ToList();
                            foreach (var removedPlotPoint in removedIds.OfType<IAssociateDataPointWithId>())
                            {
                                removedPlotPoint.IsSelected = false;
                                localSelectedPlotPoints.Remove(removedPlotPoint);
                                updateRequired = true;
                            }
                            break;
                        case CollectionChangedAction.Reset:
                            // Reset rebuilds all flags from the current SelectedData contents
                            // instead of applying item changes.
                            RefreshSelectedIds();
                            updateRequired = true;
                            break;
                    }
                }

                // Only one signal is pushed for the whole list of batches, however many items
                // changed.
                if (updateRequired)
                {
                    OnUpdateReceived();
                }
            }
        }

        /// <summary>
        /// Clears the flags this source set, then marks all SelectedData items when selection is
        /// enabled. Only items of this layer are marked.
        /// </summary>
        private void RefreshSelectedIds()
        {
            var updateRequired = false;
            // Only flags this source set are cleared; items flagged through other sources keep
            // theirs.
            if (localSelectedPlotPoints.Any())
            {
                foreach (var item in localSelectedPlotPoints)
                {
                    item.IsSelected = false;
                }
                localSelectedPlotPoints.Clear();
                updateRequired = true;
            }

            var collection = SelectedData;
            if (collection != null && IsSelectionEnabled)
            {
                // The read lock is held while the shared collection is enumerated and its items
                // are flagged.
                using (collection.ReadLock)
                {
                    if (collection.Any())
                    {
                        foreach (var newItem in collection.OfType<IAssociateDataPointWithId>().Where(p => p.DataLayerGuid == DataLayerId))
                        {
                            newItem.IsSelected = true;
                            localSelectedPlotPoints.Add(newItem);
                        }
                    }

                    // Set even for an empty collection, so a redraw follows after enabling
                    // selection or assigning an empty selection.
                    updateRequired = true;
                }
            }

            if (updateRequired)
            {
                OnUpdateReceived();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // isDisposed makes repeated calls do nothing. Detaching the handler stops collection
            // changes from reaching this source, and the subscriptions are disposed before the
            // subject they listen to.
            if (disposing && !isDisposed)
            {
                isDisposed = true;
                this.collection.CollectionChanged -= OnCollectionChanged;
                if (selectedCollectionSubscription!=null)
                {
                    selectedCollectionSubscription.Dispose();
                    selectedCollectionSubscription = null;
                }
                if (updateSubscription!=null)
                {
                    updateSubscription.Dispose();
                    updateSubscription = null;
                }
                if (updateScheduler!=null)
                {
                    updateScheduler.Dispose();
                    updateScheduler = null;
                }
            }
        }
    }
}
