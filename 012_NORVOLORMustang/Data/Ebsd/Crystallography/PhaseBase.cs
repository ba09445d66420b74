using System;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Mustang.Data.Ebsd.Crystallography
{
    /// <summary>
    /// A crystalline phase.
    /// </summary>
    public interface IPhase
    {
        /// <summary>Gets the phase's name.</summary>
        string Name { get; }
    }

    /// <summary>
    /// A phase chosen for an acquisition.
    /// </summary>
    public interface IPhaseForAcquisition
    {
        /// <summary>Gets the phase.</summary>
        PhaseBase Phase { get; }
    }

    /// <summary>
    /// A crystalline phase with the reflectors (diffracting planes) that index its patterns,
    /// strongest first, grouped into families of symmetrically equivalent planes.
    /// </summary>
    public class PhaseBase : IPhase
    {
        /// <summary>Initializes the phase with its reflector families, strongest first.</summary>
        public PhaseBase(string name, IEnumerable<ReflectorFamily> reflectorFamilies)
        {
            Name = name;
            ReflectorFamilies = reflectorFamilies.ToList();
            Reflectors = ReflectorFamilies.SelectMany(f => f.Reflectors).ToList();
        }

        /// <inheritdoc />
        public string Name { get; }

        /// <summary>Gets the reflector families, strongest first.</summary>
        public IList<ReflectorFamily> ReflectorFamilies { get; }

        /// <summary>Gets the reflectors, family by family.</summary>
        public IList<Reflector> Reflectors { get; }

        /// <summary>
        /// The number of reflectors to use for a wanted number, so that no family is split: the
        /// wanted number rounded up to the end of the family it falls in, at most all reflectors,
        /// and at least none.
        /// </summary>
        public static int GetReflectorCutoffOnFamilyBoundary(int numberOfReflectors, IList<Reflector> reflectors, IList<ReflectorFamily> reflectorFamilies)
        {
            if (numberOfReflectors <= 0)
            {
                return 0;
            }

            int boundary = 0;
            foreach (var family in reflectorFamilies)
            {
                boundary += family.Reflectors.Count;
                if (boundary >= numberOfReflectors)
                {
                    break;
                }
            }
            return Math.Min(boundary, reflectors.Count);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Symmetrically equivalent reflectors, which index a pattern together.
    /// </summary>
    public class ReflectorFamily
    {
        /// <summary>Initializes the family of the given reflectors.</summary>
        public ReflectorFamily(IEnumerable<Reflector> reflectors)
        {
            Reflectors = reflectors.ToList();
        }

        /// <summary>Gets the family's reflectors.</summary>
        public IList<Reflector> Reflectors { get; }
    }

    /// <summary>
    /// A diffracting lattice plane (hkl) of a phase, with its relative intensity.
    /// </summary>
    public class Reflector
    {
        /// <summary>Initializes the reflector.</summary>
        public Reflector(int h, int k, int l, double intensity)
        {
            Indices = new[] { h, k, l };
            Intensity = intensity;
        }

        /// <summary>Gets the Miller indices h, k, l.</summary>
        public int[] Indices { get; }

        /// <summary>Gets the relative intensity.</summary>
        public double Intensity { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Indices of more than one digit are separated by spaces.
            return "(" + string.Join(Indices.Any(i => Math.Abs(i) > 9) ? " " : string.Empty, Indices) + ")";
        }
    }
}
