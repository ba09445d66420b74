/*
 * Declares the callback contract a WCF property bag client implements to receive events.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    using System.ServiceModel;

    /// <summary>
    /// IPropertyBagCallbackContractWCF preserved for binary compatibility.
    /// </summary>
    [ServiceContract(Name = "IPropertyBagCallbackContractWCF", Namespace = "http://vendor.example/saturn/propertybag")]
    [ServiceKnownType(typeof(PropertyCollectionChangedEventArgs))]
    [ServiceKnownType(typeof(PropertyObjectChangedEventArgs))]
    public interface IPropertyBagCallbackContractWCF
    {
        /// <summary>
        /// One-way, so the service does not wait for the client. Events arrive as one string, even
        /// though the event-argument types are listed as known types.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PropertyBagEvent(string newEvents);
    }
}
