namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// The process-wide bag that holds every bag as a child bag, under the bag's reference; served
    /// as bag "_root".
    /// </summary>
    public sealed class PropertyBagInventory : PropertyBag
    {
        private static readonly PropertyBagInventory instance = new PropertyBagInventory();

        private PropertyBagInventory()
            : base("_root", true)
        {
        }

        /// <summary>
        /// Gets the inventory.
        /// </summary>
        public static PropertyBagInventory Instance
        {
            get { return instance; }
        }
    }
}
