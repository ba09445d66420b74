using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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
        private static readonly double[] KAlpha = Parse(
            "0 0 0 0.108 0.183 0.277 0.392 0.525 0.677 0.849 1.041 1.254 1.487 1.740 2.013 2.307 2.622 2.957 3.313 " +
            "3.691 4.090 4.510 4.952 5.414 5.898 6.403 6.930 7.477 8.047 8.638 9.251 9.885 10.543 11.221 11.923 " +
            "12.648 13.394 14.164 14.957 15.774 16.614 17.478 18.367 19.278 20.214 21.175 22.162 23.172 24.207 " +
            "25.270 26.357 27.468 28.610 29.775 30.970 32.191 33.440 34.717 36.023 37.359");

        private static readonly double[] KBeta = Parse(
            "0 0 0 0 0 0 0 0 0 0 1.071 1.302 1.557 1.836 2.139 2.464 2.816 3.190 3.590 4.013 4.461 4.932 5.427 " +
            "5.947 6.490 7.058 7.649 8.265 8.905 9.572 10.264 10.982 11.726 12.496 13.291 14.112 14.961 15.836 " +
            "16.738 17.668 18.623 19.608 20.619 21.657 22.724 23.819 24.942 26.096 27.276 28.486");

        private static readonly double[] LAlpha = Parse(
            "0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0.341 0.395 0.452 0.511 0.573 0.637 0.705 0.776 0.851 0.930 " +
            "1.012 1.098 1.188 1.282 1.379 1.480 1.586 1.694 1.806 1.923 2.042 2.166 2.293 2.424 2.558 2.696 2.838 " +
            "2.984 3.133 3.287 3.444 3.605 3.769 3.938 4.110 4.287 4.466 4.651 4.840 5.034 5.230 5.432 5.636 5.846 " +
            "6.057 6.273 6.495 6.720 6.949 7.180 7.416 7.655 7.899 8.146 8.398 8.652 8.911 9.175 9.442 9.713 9.989 " +
            "10.268 10.551 10.839 11.131 11.427 11.727 12.031 12.340 12.652 12.969 13.291 13.615 13.944 14.279 14.618");

        private static readonly double[] LBeta = Parse(
            "0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0.345 0.400 0.458 0.519 0.583 0.649 0.718 0.791 0.869 0.950 " +
            "1.035 1.125 1.219 1.317 1.419 1.526 1.637 1.752 1.872 1.996 2.124 2.257 2.395 2.538 2.683 2.834 2.990 " +
            "3.151 3.316 3.487 3.662 3.843 4.029 4.221 4.418 4.620 4.828 5.042 5.262 5.489 5.722 5.961 6.205 6.456 " +
            "6.713 6.978 7.248 7.525 7.811 8.101 8.402 8.709 9.023 9.343 9.672 10.010 10.355 10.708 11.071 11.443 " +
            "11.823 12.213 12.614 13.024 13.447 13.876 14.316 14.770 15.236 15.713 16.202 16.702 17.220 17.750 " +
            "18.294 18.852");

        private static readonly double[] MAlpha = Parse(
            "0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 0 " +
            "0 0 0 0 0 0 0.833 0.883 0.929 0.978 1.032 1.081 1.131 1.185 1.240 1.293 1.348 1.406 1.462 1.521 1.581 " +
            "1.645 1.710 1.775 1.843 1.910 1.980 2.051 2.123 2.195 2.271 2.346 2.423 2.501 2.577 2.655 2.733 2.811 " +
            "2.893 2.996 3.082 3.171 3.261 3.351 3.441");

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
