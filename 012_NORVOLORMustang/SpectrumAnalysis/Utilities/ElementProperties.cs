/*
 * Element names live in one table indexed by atomic number minus one, and the valid range comes
 * from that table's length. GetName checks the range and then reads the table. The ElementDetails
 * constructor calls GetName, so building details for a number outside the range throws there.
 */
using System;

namespace NORVOLOR.Mustang.SpectrumAnalysis.Utilities
{
    /// <summary>
    /// The chemical elements known to the analysis, by atomic number.
    /// </summary>
    public static class ElementProperties
    {
        /// <summary>
        /// Position i holds the element with atomic number i + 1, from Hydrogen to Lawrencium,
        /// which is 103 entries. MaxAtomicNumber follows the length, so a name added at the end
        /// raises it with no other change.
        /// </summary>
        private static readonly string[] Names =
        {
            "Hydrogen", "Helium", "Lithium", "Beryllium", "Boron", "Carbon", "Nitrogen", "Oxygen",
            "Fluorine", "Neon", "Sodium", "Magnesium", "Aluminium", "Silicon", "Phosphorus", "Sulfur",
            "Chlorine", "Argon", "Potassium", "Calcium", "Scandium", "Titanium", "Vanadium", "Chromium",
            "Manganese", "Iron", "Cobalt", "Nickel", "Copper", "Zinc", "Gallium", "Germanium",
            "Arsenic", "Selenium", "Bromine", "Krypton", "Rubidium", "Strontium", "Yttrium", "Zirconium",
            "Niobium", "Molybdenum", "Technetium", "Ruthenium", "Rhodium", "Palladium", "Silver", "Cadmium",
            "Indium", "Tin", "Antimony", "Tellurium", "Iodine", "Xenon", "Caesium", "Barium",
            "Lanthanum", "Cerium", "Praseodymium", "Neodymium", "Promethium", "Samarium", "Europium", "Gadolinium",
            "Terbium", "Dysprosium", "Holmium", "Erbium", "Thulium", "Ytterbium", "Lutetium", "Hafnium",
            "Tantalum", "Tungsten", "Rhenium", "Osmium", "Iridium", "Platinum", "Gold", "Mercury",
            "Thallium", "Lead", "Bismuth", "Polonium", "Astatine", "Radon", "Francium", "Radium",
            "Actinium", "Thorium", "Protactinium", "Uranium", "Neptunium", "Plutonium", "Americium", "Curium",
            "Berkelium", "Californium", "Einsteinium", "Fermium", "Mendelevium", "Nobelium", "Lawrencium",
        };

        /// <summary>The smallest atomic number known.</summary>
        public static int MinAtomicNumber() => 1;

        /// <summary>The largest atomic number known.</summary>
        public static int MaxAtomicNumber() => Names.Length;

        /// <summary>The English name of an element.</summary>
        internal static string GetName(int atomicNumber)
        {
            // With the bounds taken from the table, 1 and 103 pass while 0, negatives and 104
            // throw instead of reading outside the array.
            if (atomicNumber < MinAtomicNumber() || atomicNumber > MaxAtomicNumber())
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber), atomicNumber, "No element has this atomic number.");
            }
            // The table is zero-based, so atomic number 26 reads Names[25], which is "Iron".
            return Names[atomicNumber - 1];
        }
    }
}
