namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Framework Exception Fault.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.NamespaceUri, Name = "FrameworkComponentFault")]
    public class FrameworkComponentFault
    {
    }
}
