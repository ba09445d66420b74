using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using NORVOLOR.Mustang.Collections;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// The selection changes the data sources handle: the accumulated changes of a selection
    /// collection, narrowed to the points that carry a data layer and a selection flag.
    /// </summary>
    internal static class AccumulatedSelectionChanges
    {
        /// <summary>Gathers the changes of each window, keeping the items that are data points.</summary>
        public static IObservable<IList<AccumulatedCollectionChangedEvents<IAssociateDataPointWithId>>> AccumulateCollectionChanged<T>(
            this IObservable<AccumulatedCollectionChangedEvents<T>> changes, TimeSpan window)
        {
            return CollectionChangedObservables.AccumulateCollectionChanged(changes, window)
                .Select(batch => (IList<AccumulatedCollectionChangedEvents<IAssociateDataPointWithId>>)batch
                    .Select(c => new AccumulatedCollectionChangedEvents<IAssociateDataPointWithId>(
                        c.Action, c.Collection.OfType<IAssociateDataPointWithId>()))
                    .ToList());
        }
    }
}
