/*
 * Declares the HTTP and JSON interface to a property bag; each route starts with the access token.
 * Reads, execution and writes all have GET forms. SetObjectAsGet and SetWriteCollectionAsGET carry
 * the value in the query string, while SetObject and SetWriteCollection take it in a PUT body.
 * GetEvents lets a client poll for notifications, waiting up to a timeout.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    [ServiceContract(Name = "IPropertyBagContractJSON", Namespace = "http://vendor.example/saturn/propertybag")]
    public interface IPropertyBagContractJSON
    {
        /// <summary>
        /// rootonly arrives as a query-string string, as timeout does in GetEvents, so the service
        /// has to parse it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag?rootonly={rootonly}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetAvailableObjects(string accessTokenId, string rootonly);

        /// <summary>
        /// ids arrives as one query-string value, which the service must split into separate ids
        /// itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/properties?ids={ids}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetObjectsByIds(string accessTokenId, string ids);

        /// <summary>
        /// The {*id} catch-all segment takes the rest of the path, so an id may span several
        /// slash-separated segments.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/property/execute/{*id}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool ExecuteObject(string accessTokenId, string id);

        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/property/{*id}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject GetObject(string accessTokenId, string id);

        /// <summary>
        /// Shares its route with GetObject and differs only by HTTP method, PUT instead of GET.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/property/{*id}", Method = "PUT", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject SetObject(string accessTokenId, string id, object value);

        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/put/{*id}?value={value}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject SetObjectAsGet(string accessTokenId, string id, string value);

        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/properties", Method = "PUT", ResponseFormat = WebMessageFormat.Json)]
        bool SetWriteCollection(string accessTokenId, object parameter);

        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/properties/put?value={parameter}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool SetWriteCollectionAsGET(string accessTokenId, string parameter);

        [Description("Gets the last server notifications. Waits up to the specified timeout for a notification to occur")]
        [OperationContract]
        [WebInvoke(UriTemplate = "{accessTokenId}/propertybag/events?timeout={timeout}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        PropertyBagEventArgsBase[] GetEvents(string accessTokenId, string timeout);
    }
}
