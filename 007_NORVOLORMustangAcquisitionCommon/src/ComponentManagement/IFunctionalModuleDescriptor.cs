namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The fields of a discovered functional module.
    /// </summary>
    public interface IFunctionalModuleDescriptor : IComponentDescriptor
    {
    }
}
