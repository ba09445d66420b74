/*
 * Carries an id, an entity type, a list of energy-window values and a visual maximum. The
 * constructor accepts only the types listed in allowedTypes and throws ArgumentOutOfRangeException
 * for any other type. The list starts empty, and the maximum starts as NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.DataManagement.Entity;

namespace NORVOLOR.Mustang.Controls
{
  internal sealed class VisualDescriptor
  {
    /// <summary>
    /// The constructor accepts exactly these two entity types.
    /// </summary>
    private readonly EntityType[] allowedTypes = new EntityType[] { EntityType.Scan, EntityType.ContactPotentialScan };

    public VisualDescriptor(Guid id, EntityType entityType)
    {
      if (!allowedTypes.Contains(entityType))
      {
        throw new ArgumentOutOfRangeException("entityType", "Unexpected entity type");
      }
      // The list reference cannot be replaced from outside, but callers can add or remove its
      // items.
      EnergyWindowValues = new List<EnergyWindowValue>();
      // Stays NaN until it is set. Comparisons with NaN are always false, so callers must test
      // double.IsNaN rather than compare.
      VisualMaximum = double.NaN;
      Id = id;
      EntityType = entityType;
    }

    internal EntityType EntityType { get; private set; }
    internal Guid Id { get; private set; }
    internal IList<EnergyWindowValue> EnergyWindowValues { get; private set; }
    internal double VisualMaximum { get; set; }
  }
}
