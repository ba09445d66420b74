/*
 * Feeds a chart with points from an enumerable and keeps per-point selection flags in step with a
 * shared selection collection. Changes to SelectedData arrive in batches gathered over 100 ms.
 * Items whose DataLayerGuid equals DataLayerId get IsSelected set or cleared, and are tracked so
 * they can be cleared later. Each such change pushes a signal into updateScheduler, which is
 * throttled at 500 ms and observed on the given dispatcher before RaiseDataChanged runs. Each
 * drawing pass works on a snapshot; when its iterator is disposed, the screen positions it
 * recorded replace ScreenPositions, sorted by X then Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    public class CustomEnumerableDataSource<T>: EnumerableDataSource<T>,IDisposable
    {
        /// <summary>
        /// The shared selection, which may hold items of any layer; only items whose DataLayerGuid
        /// matches DataLayerId are acted on.
        /// </summary>
        private ILockingObservableCollection<T> selectedData;
        /// <summary>
        /// Items whose IsSelected this source set to true, so RefreshSelectedIds clears exactly
        /// those and leaves flags set through other sources alone.
        /// </summary>
        private HashSet<IAssociateDataPointWithId> localSelectedPlotPoints;
        /// <summary>
        /// OnUpdateReceived pushes into this subject, and the throttled subscription turns bursts
        /// of signals into RaiseDataChanged calls.
        /// </summary>
        private Subject<Unit> updateScheduler;
        private IDisposable updateSubscription;
        private IDisposable selectedCollectionSubscription;
        /// <summary>
        /// Starts false, so nothing is marked until selection is turned on.
        /// </summary>
        private bool isSelectionEnabled;
        private bool isDisposed;

        public CustomEnumerableDataSource(Func<T, Point> xyMapping, Dispatcher dispatcher)
            : this(Enumerable.Empty<T>(), xyMapping, dispatcher)
        {
        }
        
        public CustomEnumerableDataSource(IEnumerable<T> data, Func<T, Point> xyMapping, Dispatcher dispatcher)
            : base(data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The subject and its subscription exist before any selection work can call
            // OnUpdateReceived; ObserveOn makes RaiseDataChanged run on the dispatcher's thread,
            // whatever thread the signal came from.
            updateScheduler = new Subject<Unit>();
            updateSubscription = updateScheduler.ThrottleResponsive(TimeSpan.FromMilliseconds(500d))
                                                .ObserveOn(dispatcher)
                                                .Subscribe(e => RaiseDataChanged());
            this.SetXYMapping(xyMapping);
            // Starts as an empty list, so reading it before the first drawing pass gives no
            // positions rather than null.
            ScreenPositions = new List<DataPointScreenPosition<T>>();
            localSelectedPlotPoints = new HashSet<IAssociateDataPointWithId>();
        }

        /// <summary>
        /// Each call builds a new iterator over a fresh copy of Data and passes
        /// DefaultOnIterationComplete, so disposing the iterator replaces ScreenPositions.
        /// </summary>
        public override IPointEnumerator GetEnumerator(DependencyObject context)
        {
            return new CustomIterator(
                this,
                this.DefaultOnIterationComplete,
                CustomEnumerableDataSource<T>.IsPointSelected);
        }
        
        /// <summary>
        /// Walks a snapshot of the data, mapping each item to a point, reporting its selection flag
        /// and collecting the screen positions that are handed over on Dispose.
        /// </summary>
        private class CustomIterator : IPointSelectionEnumerator
        {
            private readonly IEnumerator<T> enumerator;
            private readonly Func<T, Point> xyMapping;
            private readonly Func<T, bool> selectionStateMapping;
            private readonly Action<IList<Tuple<T, Point>>> onIterationComplete;
            private readonly IList<Tuple<T, Point>> newScreenPositions;

            public CustomIterator(
                CustomEnumerableDataSource<T> dataSource,
                Action<IList<Tuple<T, Point>>> onIterationComplete,
                Func<T, bool> selectionStateMapping)
            {
                // ToList copies the items, so changes to Data during a drawing pass do not affect
                // the pass in progress.
                var d = dataSource.Data.Cast<T>().ToList();
                this.enumerator = d.GetEnumerator();
                this.xyMapping = dataSource.XYMapping;
                this.selectionStateMapping = selectionStateMapping;
                this.onIterationComplete = onIterationComplete;
                this.newScreenPositions = new List<Tuple<T, Point>>();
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
                this.newScreenPositions.Add(
                    new Tuple<T, Point>(this.enumerator.Current, screenPosition));
            }

            public void Dispose()
            {
                // The collected list is handed over even when empty, so a pass that records no
                // positions leaves ScreenPositions empty.
                if (this.onIterationComplete != null)
                {
                    this.onIterationComplete(this.newScreenPositions);
                }

                this.enumerator.Dispose();
                GC.SuppressFinalize(this);
            }
        }
        
        public ILockingObservableCollection<T> SelectedData
        {
            get=> selectedData;
            set
            {
                if (value!=selectedData)
                {
                    // The old subscription is disposed before switching, so batches from the
                    // previous collection no longer reach HandleConsolidatedSelectionEvents.
                    if (selectedCollectionSubscription!=null)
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
                    // Clears flags set for the old collection and marks the matching items of the
                    // new one; when the value is null, only the clearing happens.
                    RefreshSelectedIds();
                }
            }
        }

        /// <summary>
        /// Turning selection off clears the points this source marked. Turning it on marks
        /// everything in SelectedData for this layer again.
        /// </summary>
        public bool IsSelectionEnabled
        {
            get=> isSelectionEnabled;
            set
            {
                if (value!=isSelectionEnabled)
                {
                    isSelectionEnabled = value;
                    RefreshSelectedIds();
                }
            }
        }

        public Guid DataLayerId { get; set; }

        private static bool IsPointSelected(T t)
        {
            // Items that do not implement IAssociateDataPointWithId count as not selected.
            return (t as IAssociateDataPointWithId)?.IsSelected ?? false;
        }
        
        private void HandleConsolidatedSelectionEvents(IList<AccumulatedCollectionChangedEvents<IAssociateDataPointWithId>> consecutiveActions)
        {
            // While selection is off the whole list is ignored; the flags are rebuilt from
            // SelectedData when it is turned on again.
            if (IsSelectionEnabled)
            {
                bool updateRequired = false;
                foreach (var plotData in consecutiveActions)
                {
                    switch (plotData.Action)
                    {
                        case CollectionChangedAction.Add:
                            // With DataLayerId A, an Add batch holding items of layers A, A and B
                            // flags the two A items; the B item is left for the source whose layer
                            // is B.
                            var addedPlotPoints = plotData.Collection.Where(p => p.DataLayerGuid == DataLayerId);
                            foreach (var addedPlotPoint in addedPlotPoints)
                            {
                                addedPlotPoint.IsSelected = true;
                                localSelectedPlotPoints.Add(addedPlotPoint);
                                updateRequired = true;
                            }
                            break;
                        case CollectionChangedAction.Remove:
                            var removedIds = plotData.Collection.Where(p => p.DataLayerGuid==DataLayerId).Cast<T>().ToList();
                            foreach (var removedPlotPoint in removedIds.OfType<IAssociateDataPointWithId>())
                            {
                                removedPlotPoint.IsSelected = false;
                                localSelectedPlotPoints.Remove(removedPlotPoint);
                                updateRequired = true;
                            }
                            break;
                        // Reset rebuilds all flags from the current SelectedData contents instead
                        // of applying item changes.
                        case CollectionChangedAction.Reset:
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
        /// Clears every flag this source set, then marks the items in SelectedData for this layer
        /// when selection is enabled. Like the Add handler, this step filters by DataLayerId.
        /// </summary>
        private void RefreshSelectedIds()
        {
            var updateRequired = false;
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

                    // Set even when the collection is empty, so a redraw follows after enabling
                    // selection or assigning an empty selection.
                    updateRequired = true;
                }
            }

            if (updateRequired)
            {
                OnUpdateReceived();
            }
        }

        internal IList<DataPointScreenPosition<T>> ScreenPositions { get; private set; }
        
        private void DefaultOnIterationComplete(IList<Tuple<T, Point>> newScreenPositions)
        {
            // Sorting by X, then Y: positions (5,2), (3,9), (3,1) are stored as (3,1), (3,9),
            // (5,2).
            this.ScreenPositions = newScreenPositions
                .Select(p => new DataPointScreenPosition<T>(p.Item1, p.Item2))
                .OrderBy(p => p.ScreenPosition.X)
                .ThenBy(p => p.ScreenPosition.Y)
                .ToList();
        }

        private void OnUpdateReceived()
        {
            // The field is read once, so it cannot change between the null check and the call;
            // after Dispose it is null and no signal is sent.
            var scheduler = updateScheduler;
            scheduler?.OnNext(Unit.Default);
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // isDisposed makes repeated calls do nothing; the subscriptions are disposed before
            // the subject they listen to.
            if (disposing && !isDisposed)
            {
                isDisposed = true;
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
