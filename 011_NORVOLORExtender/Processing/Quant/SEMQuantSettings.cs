/*
 * Holds the options of an SEM quantification as plain properties with defaults, plus two sorted
 * sets of atomic numbers: the fixed element list and the deconvolution elements. Both sets change
 * only through Set, which checks the range when adding, and are read out as copies. FixedElements
 * is not on the interface, so the quantifier reaches it by casting to this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Extender.Processing.Quant
{
    /// <summary>
    /// The settings of an SEM quantification: normalised, every identified element measured, no
    /// coating, no thresholding at first.
    /// </summary>
    internal sealed class SEMQuantSettings : ISEMQuantSettings
    {
        /// <summary>
        /// Sorted sets keep each element once and read out in ascending atomic number, so adding an
        /// element twice leaves a single entry.
        /// </summary>
        private readonly SortedSet<int> fixedElements = new SortedSet<int>();
        private readonly SortedSet<int> deconvolutionElements = new SortedSet<int>();

        /// <inheritdoc />
        public ProcessingOption ProcessingOption { get; set; }

        /// <inheritdoc />
        public int CombinedElement { get; set; } = 8;

        /// <inheritdoc />
        public IonType TypeOfIon { get; set; }

        /// <inheritdoc />
        public double NumberOfIons { get; set; } = 1;

        /// <inheritdoc />
        public ISampleCoating SampleCoating { get; } = new Coating();

        /// <inheritdoc />
        public bool Thresholding { get; set; }

        /// <inheritdoc />
        public double SigmaLevel { get; set; } = 3;

        /// <inheritdoc />
        public bool Normalised { get; set; } = true;

        /// <inheritdoc />
        public ElementListType TypeOfElementList { get; set; }

        /// <summary>Gets the fixed list of elements.</summary>
        public IEnumerable<int> FixedElements
        {
            // ToList hands out a new list, so callers cannot change the set and a later SetElement
            // does not disturb an enumeration already in progress.
            get { return fixedElements.ToList(); }
        }

        /// <inheritdoc />
        public IEnumerable<int> DeconvolutionElements
        {
            get { return deconvolutionElements.ToList(); }
        }

        /// <inheritdoc />
        public void SetElement(int atomicNumber, bool include)
        {
            Set(fixedElements, atomicNumber, include);
        }

        /// <inheritdoc />
        public void SetDeconvolutionElement(int atomicNumber, bool include)
        {
            Set(deconvolutionElements, atomicNumber, include);
        }

        /// <inheritdoc />
        public void ClearDeconvolutionElements()
        {
            deconvolutionElements.Clear();
        }

        /// <summary>
        /// Only adding is range checked: removing an atomic number outside 1 to the maximum, or one
        /// not in the set, silently does nothing.
        /// </summary>
        private static void Set(SortedSet<int> set, int atomicNumber, bool include)
        {
            if (include && (atomicNumber < 1 || atomicNumber > ElementProperties.MaximumAtomicNumber))
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber), atomicNumber, "No such element.");
            }

            if (include)
            {
                set.Add(atomicNumber);
            }
            else
            {
                set.Remove(atomicNumber);
            }
        }

        private sealed class Coating : ISampleCoating
        {
            public bool IsCoated { get; set; }

            /// <summary>
            /// The quantifier uses the coating element only when IsCoated is true, and it is false
            /// by default.
            /// </summary>
            public int CoatingElement { get; set; } = 6;

            public double Density { get; set; } = 2.25;

            public double Thickness { get; set; } = 20;
        }
    }
}
