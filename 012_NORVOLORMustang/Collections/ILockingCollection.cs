using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// A list shared between threads that readers enumerate under its read lock.
    /// </summary>
    public interface IReadOnlyLockingCollection<T> : IReadOnlyList<T>
    {
        /// <summary>Takes the read lock until disposed.</summary>
        IDisposable ReadLock { get; }
    }

    /// <summary>
    /// A shared list, read under its read lock and changed under its write lock, that tells of its
    /// changes.
    /// </summary>
    public interface ILockingCollection<T> : IReadOnlyLockingCollection<T>, INotifyCollectionChanged
    {
        /// <summary>Takes the write lock until disposed, for changes to the list or its items.</summary>
        IDisposable WriteLock { get; }
    }
}
