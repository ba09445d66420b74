namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    using System.ServiceModel;

    /// <summary>
    /// Based on IPropertyBagContract but adjusted to better match the WebAPI.
    /// 
    /// IPropertyBagContract is preserved while WebAPI is used to preserve binary compatibility.
    /// </summary>
    [ServiceContract(Name = "IPropertyBagContractWCF", Namespace = "http://vendor.example/saturn/propertybag", SessionMode = SessionMode.Required, CallbackContract = typeof(IPropertyBagCallbackContractWCF))]
    public interface IPropertyBagContractWCF
    {
        /// <summary>
        /// Payloads are strings, mirroring the JSON web contract.
        /// </summary>
        [OperationContract]
        string GetAvailableObjects(bool rootonly);

        [OperationContract]
        string GetObjectsByIds(string[] ids);

        [OperationContract]
        bool ExecuteObject(string id);

        [OperationContract]
        string GetObject(string id);

        /// <summary>
        /// The value travels as a string, so the service has to decode it.
        /// </summary>
        [OperationContract]
        string SetObject(string id, string value);

        [OperationContract]
        bool SetWriteCollection(string parameter);
    }
}
