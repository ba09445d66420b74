/*
 * Plain holders that pair an EnergyWindow with maximum values, either as a whole window, a
 * settable window value, or a per-entity maximum. Unset maxima use NaN rather than zero.
 */
using System.Collections.Generic;
using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Mustang.DataManagement.Entity;

namespace NORVOLOR.Mustang.Controls
{
    internal sealed class EnergyWindowMaximum
    {
        /// <summary>
        /// The empty default is replaced by whatever the constructor receives, including null.
        /// </summary>
        public IEnumerable<EntityMaximumInWindow> Maximums { get; } = [];

        public EnergyWindowMaximum(EnergyWindow energyWindow, IEnumerable<EntityMaximumInWindow> entityMaximums)
        {
            EnergyWindow = energyWindow;
            Maximums = entityMaximums;
        }

        public EnergyWindow EnergyWindow { get; }
    }

    internal sealed class EnergyWindowValue
    {
        /// <summary>
        /// NaN marks that no maximum has been assigned yet.
        /// </summary>
        internal double Maximum { get; set; } = double.NaN;

        public EnergyWindowValue(EnergyWindow energyWindow)
        {
            EnergyWindow = energyWindow;
        }

        internal EnergyWindow EnergyWindow { get; }
    }

    internal sealed class EntityMaximumInWindow
    {
        public EntityMaximumInWindow(EntityType entityType, double maximum, EnergyWindow energyWindow)
        {
            EntityType = entityType;
            Maximum = maximum;
            EnergyWindow = energyWindow;
        }

        public EntityType EntityType { get; }

        /// <summary>
        /// The constructor always overwrites this NaN initialiser.
        /// </summary>
        public double Maximum { get; } = double.NaN;

        public EnergyWindow EnergyWindow { get; }
    }
}
