/*
 * Checks three collection helpers by driving their sources and reading the results. One adapter
 * mirrors an observable collection into a plain list that already holds an item of its own. A
 * two-way adapter clears the shared items of two collections. A unique collection reports a
 * replace and a clear as removals. Each test builds its own collections, so nothing carries over
 * between them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORVOLOR.Mustang.Controls.Utilities.Collections;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// Mirroring a collection into a bound list, and the unique collection's replace and clear rules.
    /// </summary>
    public class CollectionAdapterTests
    {
        [Fact]
        public void AddedItemGoesAfterItsPredecessorInTheTargetAndRemovalsAndResetsFollow()
        {
            var source = new ObservableCollection<string> { "a", "c" };
            var target = new List<string> { "x" };
            // Populate runs only after both properties are set. The target's own "x" stays ahead
            // of the mirrored items, and each insert lands after its source predecessor: "b" after
            // "a", while "first", which has none, goes straight after "x".
            var adapter = new ObservableCollectionListAdapter<string> { TargetList = target, Collection = source };
            adapter.Populate();

            source.Insert(1, "b");
            source.Insert(0, "first");
            Assert.Equal(new[] { "x", "first", "a", "b", "c" }, target);

            source.Remove("a");
            Assert.Equal(new[] { "x", "first", "b", "c" }, target);

            // A reset empties the whole target, including the "x" that was there before the
            // adapter filled it.
            source.Clear();
            Assert.Empty(target);
        }

        [Fact]
        public void ClearingSharedItemsOfTwoObservableListsEmptiesBoth()
        {
            var primary = new ObservableCollection<string> { "a", "b" };
            var secondary = new ObservableCollection<string> { "b", "a" };
            var adapter = new TwoWayObservableCollectionListAdapter<string> { Collection = primary, Collection2 = secondary };

            adapter.ClearCollection2Items();

            Assert.Empty(primary);
            Assert.Empty(secondary);
        }

        [Fact]
        public void UniqueCollectionKeepsAnItemSetAgainAtItsPlaceAndClearsItemByItem()
        {
            var collection = new UniqueObservableCollection<string> { "a", "b" };
            var removed = new List<object>();
            // Every OldItems entry of every change is recorded. Setting index 0 to "a" must
            // therefore count as one removal of "a". The clear must report "a" and "b" one item at
            // a time, since a bare reset carries no OldItems and would record nothing.
            collection.CollectionChanged += (s, e) => removed.AddRange(e.OldItems?.Cast<object>() ?? Enumerable.Empty<object>());

            collection[0] = "a";
            collection.Clear();

            Assert.Equal(new object[] { "a", "a", "b" }, removed);
            Assert.Empty(collection);
        }
    }
}
