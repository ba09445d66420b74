using NORVOLOR.Extender.Processing;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// An element as the element controls show it: its atomic number, symbol and name.
    /// </summary>
    public sealed class ElementInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementInfo"/> class.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number.</param>
        public ElementInfo(int atomicNumber)
        {
            AtomicNumber = atomicNumber;
            ElementSymbol = ElementProperties.GetElementSymbol(atomicNumber);
            ElementName = ElementProperties.GetElementName(atomicNumber);
        }

        /// <summary>Gets the atomic number.</summary>
        public int AtomicNumber { get; }

        /// <summary>Gets the symbol, e.g. "Fe".</summary>
        public string ElementSymbol { get; }

        /// <summary>Gets the name, e.g. "Iron".</summary>
        public string ElementName { get; }

        /// <summary>
        /// Gets the text the element combos show.
        /// </summary>
        /// <returns>The symbol and the name.</returns>
        public override string ToString()
        {
            return ElementSymbol + " - " + ElementName;
        }
    }
}
