using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// An observable collection that can be read under a lock while other threads change it.
    /// </summary>
    public interface ILockingObservableCollection<T> : ICollection<T>, INotifyCollectionChanged
    {
        /// <summary>Gets the dispatcher the collection belongs to.</summary>
        Dispatcher Dispatcher { get; }

        /// <summary>Takes the read lock until the returned object is disposed.</summary>
        IDisposable ReadLock { get; }
    }

    /// <summary>
    /// A thread-safe observable collection: changes take the write lock, readers the read lock,
    /// and CollectionChanged is raised after the lock is released.
    /// </summary>
    public class LockingObservableCollection<T> : ILockingObservableCollection<T>, ILockingList<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly ReaderWriterLockSlim itemsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>Initializes the collection for a dispatcher.</summary>
        public LockingObservableCollection(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <inheritdoc />
        public Dispatcher Dispatcher { get; }

        /// <inheritdoc />
        public IDisposable ReadLock
        {
            get
            {
                itemsLock.EnterReadLock();
                return new Releaser(itemsLock.ExitReadLock);
            }
        }

        /// <inheritdoc />
        public IDisposable WriteLock
        {
            get
            {
                itemsLock.EnterWriteLock();
                return new Releaser(itemsLock.ExitWriteLock);
            }
        }

        /// <inheritdoc />
        public int Count
        {
            get
            {
                using (ReadLock)
                {
                    return items.Count;
                }
            }
        }

        /// <inheritdoc />
        public bool IsReadOnly => false;

        /// <inheritdoc />
        public void Add(T item)
        {
            Write(() => items.Add(item));
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<T> { item }));
        }

        /// <inheritdoc />
        public bool Remove(T item)
        {
            var removed = false;
            Write(() => removed = items.Remove(item));
            if (removed)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<T> { item }));
            }
            return removed;
        }

        /// <inheritdoc />
        public void Clear()
        {
            Write(items.Clear);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <inheritdoc />
        public bool Contains(T item)
        {
            using (ReadLock)
            {
                return items.Contains(item);
            }
        }

        /// <inheritdoc />
        public void CopyTo(T[] array, int arrayIndex)
        {
            using (ReadLock)
            {
                items.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>Enumerates a copy taken under the read lock.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            using (ReadLock)
            {
                return items.ToList().GetEnumerator();
            }
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Write(Action change)
        {
            itemsLock.EnterWriteLock();
            try
            {
                change();
            }
            finally
            {
                itemsLock.ExitWriteLock();
            }
        }

        private sealed class Releaser : IDisposable
        {
            private Action release;

            public Releaser(Action release)
            {
                this.release = release;
            }

            public void Dispose()
            {
                release?.Invoke();
                release = null;
            }
        }
    }
}
