using System;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Extender.Processing
{
    /// <summary>
    /// The settings of element identification (auto-ID).
    /// </summary>
    public interface IAutoIdSettings
    {
        /// <summary>Gets the elements known to be present: always identified.</summary>
        IEnumerable<int> KnownElements { get; }

        /// <summary>Gets the elements never identified.</summary>
        IEnumerable<int> ExcludedElements { get; }

        /// <summary>Gets the elements auto-ID cannot identify: without X-ray line data or a long-lived isotope.</summary>
        IEnumerable<int> DisabledElements { get; }

        /// <summary>
        /// Marks an element as known to be present, or not; a known element is not excluded.
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="isKnown">Whether it is known.</param>
        /// <exception cref="ArgumentOutOfRangeException">No such element, or a disabled one.</exception>
        void SetKnownElement(int atomicNumber, bool isKnown);

        /// <summary>
        /// Excludes an element from identification, or not; an excluded element is not known.
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="isExcluded">Whether it is excluded.</param>
        /// <exception cref="ArgumentOutOfRangeException">No such element, or a disabled one.</exception>
        void SetExcludedElement(int atomicNumber, bool isExcluded);
    }

    /// <summary>
    /// The settings of element identification.
    /// </summary>
    internal sealed class AutoIdSettings : IAutoIdSettings
    {
        private readonly SortedSet<int> known = new SortedSet<int>();
        private readonly SortedSet<int> excluded = new SortedSet<int>();

        /// <inheritdoc />
        public IEnumerable<int> KnownElements
        {
            get { return known.ToList(); }
        }

        /// <inheritdoc />
        public IEnumerable<int> ExcludedElements
        {
            get { return excluded.ToList(); }
        }

        /// <inheritdoc />
        public IEnumerable<int> DisabledElements
        {
            get { return Enumerable.Range(1, ElementProperties.MaximumAtomicNumber).Where(IsDisabled).ToList(); }
        }

        /// <summary>
        /// Tells whether an element cannot be identified: it has no X-ray line to identify it by,
        /// or no stable or long-lived isotope to be found in a sample (Tc, Pm, Po to Ac, Pa and
        /// beyond U).
        /// </summary>
        public static bool IsDisabled(int atomicNumber)
        {
            bool isShortLived = atomicNumber == 43 || atomicNumber == 61 || (atomicNumber >= 84 && atomicNumber <= 89) || atomicNumber == 91 || atomicNumber > 92;
            return isShortLived || "KLM".All(series => ElementProperties.GetLines(atomicNumber, series).Count == 0);
        }

        /// <inheritdoc />
        public void SetKnownElement(int atomicNumber, bool isKnown)
        {
            Set(known, excluded, atomicNumber, isKnown);
        }

        /// <inheritdoc />
        public void SetExcludedElement(int atomicNumber, bool isExcluded)
        {
            Set(excluded, known, atomicNumber, isExcluded);
        }

        private static void Set(SortedSet<int> set, SortedSet<int> other, int atomicNumber, bool include)
        {
            if (atomicNumber < 1 || atomicNumber > ElementProperties.MaximumAtomicNumber || IsDisabled(atomicNumber))
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber), atomicNumber, "The element cannot be identified.");
            }

            if (include)
            {
                set.Add(atomicNumber);
                other.Remove(atomicNumber);
            }
            else
            {
                set.Remove(atomicNumber);
            }
        }
    }
}
