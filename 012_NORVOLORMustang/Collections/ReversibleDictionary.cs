using System.Collections.Generic;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// A one-to-one map that can be looked up from either side.
    /// </summary>
    public interface IReversibleDictionary<TKey, TValue>
    {
        /// <summary>Gets the keys.</summary>
        IEnumerable<TKey> Keys { get; }

        /// <summary>Gets the pairs.</summary>
        IEnumerable<KeyValuePair<TKey, TValue>> Pairs { get; }

        /// <summary>Maps a key to a value, replacing what either was mapped to.</summary>
        void AddOrUpdate(TKey key, TValue value);

        /// <summary>Removes every pair.</summary>
        void Clear();

        /// <summary>Looks up the value of a key.</summary>
        bool TryGetValue(TKey key, out TValue value);

        /// <summary>Looks up the key of a value.</summary>
        bool TryGetValueReverse(TValue value, out TKey key);
    }

    /// <summary>
    /// A one-to-one map kept as two dictionaries.
    /// </summary>
    public class ReversibleDictionary<TKey, TValue> : IReversibleDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> forward = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> reverse = new Dictionary<TValue, TKey>();

        /// <inheritdoc />
        public IEnumerable<TKey> Keys => forward.Keys;

        /// <inheritdoc />
        public IEnumerable<KeyValuePair<TKey, TValue>> Pairs => forward;

        /// <inheritdoc />
        public void AddOrUpdate(TKey key, TValue value)
        {
            if (forward.TryGetValue(key, out var oldValue))
            {
                reverse.Remove(oldValue);
            }
            if (reverse.TryGetValue(value, out var oldKey))
            {
                forward.Remove(oldKey);
            }
            forward[key] = value;
            reverse[value] = key;
        }

        /// <inheritdoc />
        public void Clear()
        {
            forward.Clear();
            reverse.Clear();
        }

        /// <inheritdoc />
        public bool TryGetValue(TKey key, out TValue value) => forward.TryGetValue(key, out value);

        /// <inheritdoc />
        public bool TryGetValueReverse(TValue value, out TKey key) => reverse.TryGetValue(value, out key);
    }
}
