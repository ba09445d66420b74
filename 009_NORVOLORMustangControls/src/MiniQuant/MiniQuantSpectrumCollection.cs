/*
 * Holds an ordered list of MiniQuantSpectrum objects as a WPF Freezable, so the whole collection
 * can be cloned, frozen and watched for changes along with its elements. Every read goes through
 * ReadPreamble, and every write is wrapped in WritePreamble and WritePostscript, so writes fail
 * once the collection is frozen and a successful write raises a change. Each element that enters
 * or leaves is passed to OnFreezablePropertyChanged, which links it to or unlinks it from this
 * collection. The generic and non-generic IList and ICollection members all cast their object
 * arguments and forward to the typed public methods, so those hold the only logic.
 */
namespace NORVOLOR.Mustang.Controls.MiniQuant
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;

    public class MiniQuantSpectrumCollection : Freezable, IList<MiniQuantSpectrum>, ICollection<MiniQuantSpectrum>, IEnumerable<MiniQuantSpectrum>, IEnumerable, IList, ICollection
    {
        /// <summary>
        /// Backing store for every member; the clone and frozen-copy overrides swap it for a fresh
        /// list, so a copy never shares elements' list storage with its source.
        /// </summary>
        private List<MiniQuantSpectrum> internalList = new List<MiniQuantSpectrum>();
        /// <summary>
        /// Lazily built by Empty and then reused for every later call.
        /// </summary>
        private static MiniQuantSpectrumCollection emptyCollection;

        /// <summary>
        /// Null is rejected before WritePreamble, so a null argument throws ArgumentNullException
        /// even on a frozen collection; the new element is hooked before it is stored, and the
        /// result is its index, the new last position (for example 2 after adding to a list of
        /// two).
        /// </summary>
        public int Add(MiniQuantSpectrum spectrum)
        {
            if (null == spectrum)
            {
                throw new ArgumentNullException("spectrum");
            }
            this.WritePreamble();
            base.OnFreezablePropertyChanged(null, spectrum);
            this.internalList.Add(spectrum);
            this.WritePostscript();
            return (this.internalList.Count - 1);
        }

        /// <summary>
        /// WritePreamble runs even when the list is empty, so clearing a frozen collection still
        /// throws, but WritePostscript only runs when something was removed, so clearing an empty
        /// collection raises no change.
        /// </summary>
        public void Clear()
        {
            this.WritePreamble();
            if (this.internalList.Count > 0)
            {
                // Every element is unhooked before the list is emptied, while the old references
                // are still reachable.
                for (int i = 0; i < this.internalList.Count; i++)
                {
                    base.OnFreezablePropertyChanged(this.internalList[i], null);
                }
                this.internalList.Clear();
                this.WritePostscript();
            }
        }

        public MiniQuantSpectrumCollection Clone()
        {
            return (MiniQuantSpectrumCollection)base.Clone();
        }

        /// <summary>
        /// After the base copies this object's own state, each element is cloned deeply rather than
        /// shared, and each clone is hooked to the new collection.
        /// </summary>
        protected override void CloneCore(Freezable sourceFreezable)
        {
            MiniQuantSpectrumCollection collection = (MiniQuantSpectrumCollection)sourceFreezable;
            base.CloneCore(sourceFreezable);
            int count = collection.internalList.Count;
            this.internalList = new List<MiniQuantSpectrum>(count);
            for (int i = 0; i < count; i++)
            {
                MiniQuantSpectrum spectrum = (MiniQuantSpectrum)collection.internalList[i].Clone();
                this.internalList.Add(spectrum);
                base.OnFreezablePropertyChanged(null, spectrum);
            }
        }

        /// <summary>
        /// Same as CloneCore, but each element is copied with CloneCurrentValue, taking its current
        /// values rather than its base values.
        /// </summary>
        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            MiniQuantSpectrumCollection collection = (MiniQuantSpectrumCollection)sourceFreezable;
            base.CloneCurrentValueCore(sourceFreezable);
            int count = collection.internalList.Count;
            this.internalList = new List<MiniQuantSpectrum>(count);
            for (int i = 0; i < count; i++)
            {
                MiniQuantSpectrum item = (MiniQuantSpectrum)collection.internalList[i].CloneCurrentValue();
                this.internalList.Add(item);
                base.OnFreezablePropertyChanged(null, item);
            }
        }

        public bool Contains(MiniQuantSpectrum item)
        {
            base.ReadPreamble();
            return this.internalList.Contains(item);
        }

        public void CopyTo(MiniQuantSpectrum[] array, int arrayIndex)
        {
            base.ReadPreamble();
            this.internalList.CopyTo(array, arrayIndex);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new MiniQuantSpectrumCollection();
        }

        /// <summary>
        /// With isChecking true this only reports whether freezing could succeed; the loop stops at
        /// the first element that cannot freeze, and false is returned for the whole collection.
        /// </summary>
        protected override bool FreezeCore(bool isChecking)
        {
            bool canFreeze = base.FreezeCore(isChecking);
            for (int i = 0; canFreeze && (i < this.internalList.Count); i++)
            {
                canFreeze &= Freezable.Freeze(this.internalList[i], isChecking);
            }
            return canFreeze;
        }

        /// <summary>
        /// Builds the frozen copy by asking each element for its own frozen form, then hooking each
        /// one to this collection.
        /// </summary>
        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            MiniQuantSpectrumCollection collection = (MiniQuantSpectrumCollection)sourceFreezable;
            base.GetAsFrozenCore(sourceFreezable);
            int count = collection.internalList.Count;
            this.internalList = new List<MiniQuantSpectrum>(count);
            for (int i = 0; i < count; i++)
            {
                MiniQuantSpectrum spectrum = (MiniQuantSpectrum)collection.internalList[i].GetAsFrozen();
                this.internalList.Add(spectrum);
                base.OnFreezablePropertyChanged(null, spectrum);
            }
        }

        /// <summary>
        /// As GetAsFrozenCore, but each element contributes its current-value frozen form.
        /// </summary>
        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            MiniQuantSpectrumCollection collection = (MiniQuantSpectrumCollection)sourceFreezable;
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
            int count = collection.internalList.Count;
            this.internalList = new List<MiniQuantSpectrum>(count);
            for (int i = 0; i < count; i++)
            {
                MiniQuantSpectrum item = (MiniQuantSpectrum)collection.internalList[i].GetCurrentValueAsFrozen();
                this.internalList.Add(item);
                base.OnFreezablePropertyChanged(null, item);
            }
        }

        /// <summary>
        /// Hands out the inner list's enumerator, so changing the collection during enumeration
        /// causes the List enumerator to throw on its next step.
        /// </summary>
        public IEnumerator<MiniQuantSpectrum> GetEnumerator()
        {
            base.ReadPreamble();
            return this.internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int IndexOf(MiniQuantSpectrum item)
        {
            base.ReadPreamble();
            return this.internalList.IndexOf(item);
        }

        /// <summary>
        /// Follows the same order as Add: null check, write check, hook, then store at index.
        /// </summary>
        public void Insert(int index, MiniQuantSpectrum item)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }
            this.WritePreamble();
            base.OnFreezablePropertyChanged(null, item);
            this.internalList.Insert(index, item);
            this.WritePostscript();
        }

        /// <summary>
        /// WritePreamble comes before the membership test, so removing from a frozen collection
        /// throws even when the item is absent; an absent item returns false with no change raised,
        /// and only the first equal occurrence is removed.
        /// </summary>
        public bool Remove(MiniQuantSpectrum item)
        {
            this.WritePreamble();
            if (!this.internalList.Contains(item))
            {
                return false;
            }
            base.OnFreezablePropertyChanged(item, null);
            bool removed = this.internalList.Remove(item);
            this.WritePostscript();
            return removed;
        }

        /// <summary>
        /// Reading the element to unhook it uses the list indexer, so a bad index throws before
        /// anything changes.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.WritePreamble();
            base.OnFreezablePropertyChanged(this.internalList[index], null);
            this.internalList.RemoveAt(index);
            this.WritePostscript();
        }

        /// <summary>
        /// The array must be a MiniQuantSpectrum[]; any other array type fails the cast with
        /// InvalidCastException.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            base.ReadPreamble();
            this.internalList.CopyTo((MiniQuantSpectrum[])array, index);
        }

        void ICollection<MiniQuantSpectrum>.Add(MiniQuantSpectrum spectrum)
        {
            this.Add(spectrum);
        }

        /// <summary>
        /// A null argument passes the cast and then hits the ArgumentNullException in Add; an
        /// argument of any other type throws InvalidCastException.
        /// </summary>
        int IList.Add(object spectrum)
        {
            return this.Add((MiniQuantSpectrum)spectrum);
        }

        bool IList.Contains(object keyFrame)
        {
            return this.Contains((MiniQuantSpectrum)keyFrame);
        }

        int IList.IndexOf(object keyFrame)
        {
            return this.IndexOf((MiniQuantSpectrum)keyFrame);
        }

        void IList.Insert(int index, object keyFrame)
        {
            this.Insert(index, (MiniQuantSpectrum)keyFrame);
        }

        void IList.Remove(object keyFrame)
        {
            this.Remove((MiniQuantSpectrum)keyFrame);
        }

        public int Count
        {
            get
            {
                base.ReadPreamble();
                return this.internalList.Count;
            }
        }

        /// <summary>
        /// The shared empty instance is frozen, so any attempt to add to it throws.
        /// </summary>
        public static MiniQuantSpectrumCollection Empty
        {
            get
            {
                if (emptyCollection == null)
                {
                    MiniQuantSpectrumCollection collection = new MiniQuantSpectrumCollection();
                    collection.internalList = new List<MiniQuantSpectrum>(0);
                    collection.Freeze();
                    emptyCollection = collection;
                }
                return emptyCollection;
            }
        }

        /// <summary>
        /// Size and contents become fixed only once the collection is frozen; before that both
        /// report false.
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                base.ReadPreamble();
                return this.IsFrozen;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                base.ReadPreamble();
                return this.IsFrozen;
            }
        }

        /// <summary>
        /// Reports true when the collection is frozen or has a Dispatcher.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                base.ReadPreamble();
                return (this.IsFrozen || (base.Dispatcher != null));
            }
        }

        public MiniQuantSpectrum this[int index]
        {
            get
            {
                base.ReadPreamble();
                return this.internalList[index];
            }
            // The null message names the slot, for example "MiniQuantSpectrumCollection[3]". If
            // value does not differ from the stored element by !=, the setter does nothing and
            // raises no change; otherwise the old element is unhooked, the new one hooked, and
            // then it is stored.
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "MiniQuantSpectrumCollection[{0}]", new object[] { index }));
                }
                this.WritePreamble();
                if (value != this.internalList[index])
                {
                    base.OnFreezablePropertyChanged(this.internalList[index], value);
                    this.internalList[index] = value;
                    this.WritePostscript();
                }
            }
        }

        /// <summary>
        /// Exposes the inner list's SyncRoot rather than this object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                base.ReadPreamble();
                return ((ICollection)this.internalList).SyncRoot;
            }
        }

        /// <summary>
        /// The non-generic indexer casts and forwards, so it keeps the typed setter's null check
        /// and no-op rule.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (MiniQuantSpectrum)value;
            }
        }
    }
}
