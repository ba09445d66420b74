namespace NORVOLOR.Mustang.SpectrumAnalysis.Utilities
{
    /// <summary>
    /// An element's atomic number and name.
    /// </summary>
    public class ElementDetails
    {
        /// <summary>Initializes the details of an element.</summary>
        public ElementDetails(int atomicNumber)
        {
            AtomicNumber = atomicNumber;
            Name = ElementProperties.GetName(atomicNumber);
        }

        /// <summary>Gets the atomic number.</summary>
        public int AtomicNumber { get; }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <inheritdoc />
        public override string ToString() => Name;
    }
}
