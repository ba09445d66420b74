using System;
using System.Collections.Concurrent;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// A pool of arrays, so that repeated calculations on arrays of the same length reuse them.
    /// </summary>
    public sealed class BufferManager<T>
    {
        private readonly ConcurrentDictionary<long, ConcurrentBag<T[]>> pools = new ConcurrentDictionary<long, ConcurrentBag<T[]>>();

        /// <summary>Gets the shared pool.</summary>
        public static BufferManager<T> Default { get; } = new BufferManager<T>();

        /// <summary>An array of exactly the given length, cleared unless asked not to; dispose the buffer to return it.</summary>
        public CachedBuffer<T> GetBuffer(long length, bool clear = true)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            var pool = pools.GetOrAdd(length, _ => new ConcurrentBag<T[]>());
            if (pool.TryTake(out var data))
            {
                if (clear)
                {
                    Array.Clear(data, 0, data.Length);
                }
            }
            else
            {
                data = new T[length];
            }
            return new CachedBuffer<T>(data, () => pool.Add(data));
        }
    }

    /// <summary>
    /// An array lent by a buffer manager until it is disposed.
    /// </summary>
    public sealed class CachedBuffer<T> : IDisposable
    {
        private Action release;

        internal CachedBuffer(T[] data, Action release)
        {
            Data = data;
            this.release = release;
        }

        /// <summary>Gets the array.</summary>
        public T[] Data { get; }

        /// <summary>Returns the array to its pool.</summary>
        public void Dispose()
        {
            release?.Invoke();
            release = null;
        }
    }
}
