namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The settings of a chord: at most one item per parameter identifier; adding an item with the
    /// same identifier replaces the earlier one.
    /// </summary>
    internal class ParameterListPropertySet
    {
        private readonly Dictionary<byte, ParameterListItem> set = new Dictionary<byte, ParameterListItem>();

        /// <summary>Adds or replaces the item of its identifier.</summary>
        public void Add(ParameterListItem item)
        {
            set[item.IdentifierValue] = item;
        }

        /// <summary>Adds or replaces every item of the other set.</summary>
        public void Add(ParameterListPropertySet other)
        {
            foreach (var item in other.set.Values)
            {
                Add(item);
            }
        }

        /// <summary>Gives the items that are not equal to one in the other set.</summary>
        public IEnumerable<ParameterListItem> Except(ParameterListPropertySet other)
        {
            return set.Values.Except(other.set.Values);
        }

        /// <summary>Removes every item.</summary>
        public void Clear()
        {
            set.Clear();
        }
    }
}
