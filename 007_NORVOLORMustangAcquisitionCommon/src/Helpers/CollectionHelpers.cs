namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains helper functions for using Generic Collections.
    /// </summary>
    public static class CollectionHelpers
    {
        /// <summary>
        /// Adds a collection to a destination.
        /// </summary>
        /// <typeparam name="T">Type contained in <see cref="ICollection{T}"/> destination and <see cref="IEnumerable{T}"/> source.</typeparam>
        /// <param name="destination">The destination <see cref="ICollection{T}"/>.</param>
        /// <param name="source">The source <see cref="IEnumerable{T}"/>.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if the destination <see cref="ICollection{T}"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown if the source <see cref="IEnumerable{T}"/> is null.</exception>
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            // Both arguments are checked before anything is added, so a null source leaves
            // destination unchanged.
            if (null == destination)
            {
                throw new ArgumentNullException("destination", "destination bag must be provided");
            }

            if (null == source)
            {
                throw new ArgumentNullException("source", "source bag must be provided");
            }

            // There is no rollback: if enumeration or Add throws partway, the items added so far
            // stay in destination. Duplicates follow the destination's own Add rules.
            foreach (T item in source)
            {
                destination.Add(item);
            }
        }
    }
}
