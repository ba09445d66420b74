using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.RegionOfInterest
{
    /// <summary>
    /// A collection of chords, providing the same interface as a list but allowing the list to be explicitly cloned 
    /// rather that to share the backing store between the original and cloned list that is the default behaviour 
    /// of ReadOnlyCollection
    /// </summary>
    [CollectionDataContract(ItemName = "Chord", Namespace = "http://labvendor.example/acquisition/common")]
    [KnownType(typeof(Chord))]
    public sealed class ChordList : IList<Chord>, IChordList, ICollection
    {
        /// <summary>
        /// A cloneable enumerator for a chord list
        /// </summary>
        public struct CloneableEnumerator : IEnumerator<Chord>, ICloneable
        {
            /// <summary>
            /// Index runs from 0 up to Count+1. 0 means before the first item and Count+1 means
            /// after the end.
            /// </summary>
            private ChordList chordList;
            private int index;
            private int version;
            private Chord current;

            internal CloneableEnumerator(ChordList chordList)
            {
                this.chordList = chordList;
                index = 0;
                // The captured version is compared on each move, so any Add, Insert, Remove, set
                // or Clear makes this enumerator throw.
                version = chordList.version;
                current = null;
            }

            private bool MoveNextRare()
            {
                if (version != chordList.version)
                {
                    ThrowChordListChanged();
                }

                // This marks the end position, which makes the non-generic Current throw.
                index = chordList.chords.Count + 1;
                current = null;
                return false;
            }

            private static void ThrowChordListChanged()
            {
                throw new InvalidOperationException("The chord list has changed.");
            }

            #region IEnumerator<chord> Members

            /// <summary>
            /// Gets the chord at the current position of the enumerator.
            /// </summary>
            /// <value>The current chord.</value>
            public Chord Current
            {
                // This returns null before the first move and after the end, and never throws.
                get
                {
                    return current;
                }
            }
            
            /// <summary>
            /// Dispose the current enumerator
            /// </summary>
            public void Dispose()
            {
            }

            #endregion IEnumerator<T> Members

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get
                {
                    if (index == 0 || index == chordList.chords.Count + 1)
                    {
                        throw new InvalidOperationException("The current chord has not yet been set.");
                    }

                    return Current;
                }
            }

            /// <summary>
            /// Advance the enumeration to the next chord in the list
            /// </summary>
            /// <returns><c>true</c> if the next chord was found else <c>false</c> </returns>
            public bool MoveNext()
            {
                // make a local copy for better code generation
                ChordList chords = chordList;

                // The fast path needs an unchanged version and items still remaining. Every other
                // case goes to MoveNextRare.
                if (version == chords.version && index < chords.chords.Count)
                {
                    current = chords.chords[index];
                    ++index;
                    return true;
                }

                return MoveNextRare();
            }

            /// <summary>
            /// Resets the enumeration to the start of the list
            /// </summary>
            public void Reset()
            {
                if (version != chordList.version)
                {
                    ThrowChordListChanged();
                }

                index = 0;
                current = null;
            }

            #endregion IEnumerator Members

            #region ICloneable Members

            /// <summary>
            /// Clones this enumerator and retains its current position
            /// </summary>
            /// <returns>A new enumerator at the same position as this enumerator</returns>
            public object Clone()
            {
                // The clone shares the list but copies the position and version, so it can go on
                // enumerating on its own.
                return new CloneableEnumerator(chordList) { index = index, version = version, current = Current };
            }
            #endregion ICloneable Members
        }

        /// <summary>
        /// Only members of this class that call version++ count as changes. Editing a Chord's
        /// fields does not.
        /// </summary>
        private List<Chord> chords;
        private int version = 0;
        /// <summary>
        /// Construct a chord list
        /// </summary>
        public ChordList()
        {
            chords = new List<Chord>();
        }

        /// <summary>
        /// Construct a chord list
        /// </summary>
        public ChordList(IEnumerable<Chord> collection)
        {
            // The chord references are copied into a new list and the chord objects are shared.
            chords = new List<Chord>(collection);
        }

        /// <summary>
        /// Construct a chord list and specify the capacity
        /// </summary>
        public ChordList(int capacity)
        {
            chords = new List<Chord>(capacity);
        }

        /// <summary>
        /// List capacity
        /// </summary>
        public int Capacity
        {
            get { return chords.Capacity; }
            set { chords.Capacity = value; }
        }

        /// <summary>
        /// Total number of pixels covered by the chord list
        /// </summary>
        public int TotalPixels
        {
            get
            {
                var total = 0;
                foreach (var chord in chords)
                {
                    // This is unchecked addition, so a very large total can overflow and wrap
                    // negative.
                    total += chord.Length;
                }
                return total;
            }
        }

        #region IList implementation

        /// <summary>
        /// Find the index in the list corresponding to the chord passed in
        /// </summary>
        /// <param name="item">An item to search for</param>
        /// <returns>The index of the first occurrence of the item in the list</returns>
        public int IndexOf(Chord item)
        {
            // Equality is by value, so this finds any chord with the same X, Y and Length.
            return chords.IndexOf(item);
        }

        /// <summary>
        /// Insert a chord at a particular location in the list
        /// </summary>
        /// <param name="index">The index at which to insert the item</param>
        /// <param name="item">The item to insert</param>
        public void Insert(int index, Chord item)
        {
            chords.Insert(index, item);
            version++;
        }

        /// <summary>
        /// Remove chords from the list
        /// </summary>
        /// <param name="index">The index from which to remove the item</param>
        public void RemoveAt(int index)
        {
            chords.RemoveAt(index);
            version++;
        }

        /// <summary>
        /// Get a member of the list
        /// </summary>
        public Chord this[int index]
        {
            get { return chords[index]; }
            set
            {
                chords[index] = value;
                version++;
            }
        }

        /// <summary>
        /// Add a chord to the list
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(Chord item)
        {
            chords.Add(item);
            version++;
        }

        /// <summary>
        /// Remove all chords from this ChordList
        /// </summary>
        public void Clear()
        {
            chords.Clear();
            version++;
        }

        /// <summary>
        /// Returns a boolean indicating if this ChordList contains the specified object 
        /// </summary>
        /// <param name="item">The object to search for</param>
        /// <returns>true if the Chord is present in the list</returns>
        public bool Contains(Chord item)
        {
            return chords.Contains(item);
        }

        /// <summary>
        /// Copies this collection to an array.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        void ICollection<Chord>.CopyTo(Chord[] array, int arrayIndex)
        {
            chords.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of chords stored in this <see cref="ChordList"/>. Read-Only.
        /// </summary>
        /// <value>The number of chords in this <see cref="ChordList"/>.</value>
        public int Count { get { return chords.Count; } }


        /// <summary>
        /// Gets a value indicating whether this ChordList is read-only.
        /// </summary>
        /// <value><c>true</c> if this instance is read-only; otherwise, <c>false</c>. This property always returns <c>false</c>.</value>
        public bool IsReadOnly { get { return ((ICollection<Chord>)chords).IsReadOnly; } }

        /// <summary>
        /// Removes the first occurrence of the specified object from this 
        /// ChordList
        /// </summary>
        /// <param name="item">The chord to be removed</param>
        public bool Remove(Chord item)
        {
            // The version changes only when an item was actually removed.
            var result = chords.Remove(item);

            if (result)
                version++;
            return result;
        }
        #endregion IList implementation

        #region IEnumerable<Chord> Members

        /// <summary>
        /// The generic path uses the version-checked cloneable enumerator.
        /// </summary>
        IEnumerator<Chord> IEnumerable<Chord>.GetEnumerator()
        {
            return new CloneableEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path uses List's own enumerator instead, which does not track this
            // class's version.
            return ((IEnumerable)chords).GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)chords).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)chords).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)chords).SyncRoot; }
        }

        #endregion

    }
}
