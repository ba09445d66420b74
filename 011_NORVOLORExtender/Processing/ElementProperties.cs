using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;

namespace NORVOLOR.Extender.Processing
{
    /// <summary>
    /// The elements: symbols, names, atomic weights and the energies of their main X-ray lines.
    /// </summary>
    public static class ElementProperties
    {
        /// <summary>
        /// The heaviest element known here.
        /// </summary>
        public const int MaximumAtomicNumber = 103;

        private static readonly string[] Symbols = (
            "H He Li Be B C N O F Ne Na Mg Al Si P S Cl Ar K Ca Sc Ti V Cr Mn Fe Co Ni Cu Zn Ga Ge As Se Br Kr " +
            "Rb Sr Y Zr Nb Mo Tc Ru Rh Pd Ag Cd In Sn Sb Te I Xe Cs Ba La Ce Pr Nd Pm Sm Eu Gd Tb Dy Ho Er Tm Yb " +
            "Lu Hf Ta W Re Os Ir Pt Au Hg Tl Pb Bi Po At Rn Fr Ra Ac Th Pa U Np Pu Am Cm Bk Cf Es Fm Md No Lr").Split(' ');

        private static readonly string[] Names = (
            "Hydrogen Helium Lithium Beryllium Boron Carbon Nitrogen Oxygen Fluorine Neon Sodium Magnesium Aluminium " +
            "Silicon Phosphorus Sulfur Chlorine Argon Potassium Calcium Scandium Titanium Vanadium Chromium Manganese " +
            "Iron Cobalt Nickel Copper Zinc Gallium Germanium Arsenic Selenium Bromine Krypton Rubidium Strontium " +
            "Yttrium Zirconium Niobium Molybdenum Technetium Ruthenium Rhodium Palladium Silver Cadmium Indium Tin " +
            "Antimony Tellurium Iodine Xenon Caesium Barium Lanthanum Cerium Praseodymium Neodymium Promethium " +
            "Samarium Europium Gadolinium Terbium Dysprosium Holmium Erbium Thulium Ytterbium Lutetium Hafnium " +
            "Tantalum Tungsten Rhenium Osmium Iridium Platinum Gold Mercury Thallium Lead Bismuth Polonium Astatine " +
            "Radon Francium Radium Actinium Thorium Protactinium Uranium Neptunium Plutonium Americium Curium " +
            "Berkelium Californium Einsteinium Fermium Mendelevium Nobelium Lawrencium").Split(' ');

        private static readonly double[] AtomicWeights = Parse(
            "1.008 4.0026 6.94 9.0122 10.81 12.011 14.007 15.999 18.998 20.180 22.990 24.305 26.982 28.085 30.974 " +
            "32.06 35.45 39.948 39.098 40.078 44.956 47.867 50.942 51.996 54.938 55.845 58.933 58.693 63.546 65.38 " +
            "69.723 72.630 74.922 78.971 79.904 83.798 85.468 87.62 88.906 91.224 92.906 95.95 98 101.07 102.91 " +
            "106.42 107.87 112.41 114.82 118.71 121.76 127.60 126.90 131.29 132.91 137.33 138.91 140.12 140.91 " +
            "144.24 145 150.36 151.96 157.25 158.93 162.50 164.93 167.26 168.93 173.05 174.97 178.49 180.95 183.84 " +
            "186.21 190.23 192.22 195.08 196.97 200.59 204.38 207.2 208.98 209 210 222 223 226 227 232.04 231.04 " +
            "238.03 237 244 243 247 247 251 252 257 258 259 266");

        // Line energies in keV, from beryllium (Kα) up; 0 where the line is not used.
        private static readonly double[] KAlpha = XrayLineEnergies.KAlpha;

        private static readonly double[] KBeta = XrayLineEnergies.KBeta;

        private static readonly double[] LAlpha = XrayLineEnergies.LAlpha;

        private static readonly double[] LBeta = XrayLineEnergies.LBeta;

        private static readonly double[] MAlpha = XrayLineEnergies.MAlpha;

        /// <summary>
        /// Gets an element's symbol.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number, 1 to 103.</param>
        /// <returns>The symbol, such as "Fe".</returns>
        /// <exception cref="ArgumentOutOfRangeException">No such element.</exception>
        public static string GetElementSymbol(int atomicNumber)
        {
            return Symbols[Index(atomicNumber)];
        }

        /// <summary>
        /// Gets an element's name.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number, 1 to 103.</param>
        /// <returns>The name, such as "Iron".</returns>
        /// <exception cref="ArgumentOutOfRangeException">No such element.</exception>
        public static string GetElementName(int atomicNumber)
        {
            return Names[Index(atomicNumber)];
        }

        /// <summary>
        /// Gets the atomic number of an element symbol, in any case.
        /// </summary>
        /// <param name="symbol">The symbol, such as "Fe".</param>
        /// <returns>The atomic number.</returns>
        /// <exception cref="FormatException">The symbol is no element's.</exception>
        public static int GetAtomicNumberByElementSymbol(string symbol)
        {
            int index = Array.FindIndex(Symbols, s => string.Equals(s, symbol?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new FormatException($"'{symbol}' is not an element symbol.");
            }

            return index + 1;
        }

        /// <summary>
        /// Gets an element's atomic weight.
        /// </summary>
        internal static double GetAtomicWeight(int atomicNumber)
        {
            return AtomicWeights[Index(atomicNumber)];
        }

        /// <summary>
        /// Gets the lines of an element's series that lie in a spectrum's energy range, each with
        /// its weight relative to the series' main line (first).
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="series">'K', 'L' or 'M'.</param>
        internal static IReadOnlyList<XrayLine> GetLines(int atomicNumber, char series)
        {
            var lines = new List<XrayLine>();
            switch (series)
            {
                case 'K':
                    Add(lines, atomicNumber, "Ka", KAlpha, 1);
                    Add(lines, atomicNumber, "Kb", KBeta, atomicNumber < 19 ? 0.05 : 0.13);
                    break;
                case 'L':
                    Add(lines, atomicNumber, "La", LAlpha, 1);
                    Add(lines, atomicNumber, "Lb", LBeta, 0.6);
                    break;
                case 'M':
                    Add(lines, atomicNumber, "Ma", MAlpha, 1);
                    break;
            }

            return lines.Count > 0 && lines[0].Weight == 1 ? lines : new List<XrayLine>();
        }

        /// <summary>
        /// Gets the series quantified for an element in an energy range: K while its main line
        /// lies below 10 keV and in the range, else L, else M; null if none lies in the range.
        /// </summary>
        internal static char? GetQuantSeries(int atomicNumber, double maximumEnergy)
        {
            double limit = Math.Min(10, maximumEnergy);
            foreach (char series in "KLM")
            {
                var lines = GetLines(atomicNumber, series);
                if (lines.Count > 0 && lines[0].Energy <= limit)
                {
                    return series;
                }
            }

            return null;
        }

        private static void Add(List<XrayLine> lines, int atomicNumber, string name, double[] table, double weight)
        {
            if (atomicNumber <= table.Length && table[atomicNumber - 1] > 0)
            {
                lines.Add(new XrayLine(atomicNumber, name, table[atomicNumber - 1], weight));
            }
        }

        private static int Index(int atomicNumber)
        {
            if (atomicNumber < 1 || atomicNumber > MaximumAtomicNumber)
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber), atomicNumber, "No such element.");
            }

            return atomicNumber - 1;
        }

        private static double[] Parse(string values)
        {
            return values.Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }
    }

    /// <summary>
    /// An X-ray line of an element.
    /// </summary>
    internal sealed class XrayLine
    {
        public XrayLine(int atomicNumber, string name, double energy, double weight)
        {
            AtomicNumber = atomicNumber;
            Name = name;
            Energy = energy;
            Weight = weight;
        }

        /// <summary>Gets the element.</summary>
        public int AtomicNumber { get; }

        /// <summary>Gets the line's name, such as "Ka".</summary>
        public string Name { get; }

        /// <summary>Gets the line's energy in keV.</summary>
        public double Energy { get; }

        /// <summary>Gets the line's weight relative to its series' main line.</summary>
        public double Weight { get; }
    }
}
