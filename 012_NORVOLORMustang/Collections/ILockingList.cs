using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// A list shared between threads: readers hold ReadLock and writers WriteLock while they use it.
    /// </summary>
    public interface ILockingList<T> : ICollection<T>, INotifyCollectionChanged
    {
        /// <summary>Takes the read lock until the returned object is disposed.</summary>
        IDisposable ReadLock { get; }

        /// <summary>Takes the write lock until the returned object is disposed.</summary>
        IDisposable WriteLock { get; }
    }
}
