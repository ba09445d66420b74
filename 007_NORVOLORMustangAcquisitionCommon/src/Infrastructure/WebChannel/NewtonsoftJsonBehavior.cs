namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// The web endpoint behaviour that carries requests and replies as Newtonsoft JSON, on the
    /// client (<see cref="NewtonsoftJsonClientFormatter"/>) and on the service
    /// (<see cref="NewtonsoftJsonDispatchFormatter"/>). The binding maps every content type to Raw
    /// (<see cref="MyRawMapper"/>).
    /// </summary>
    public class NewtonsoftJsonBehavior : WebHttpBehavior
    {
        /// <inheritdoc />
        protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new NewtonsoftJsonClientFormatter(operationDescription, endpoint);
        }

        /// <inheritdoc />
        protected override IClientMessageFormatter GetReplyClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new NewtonsoftJsonClientFormatter(operationDescription, endpoint);
        }

        /// <inheritdoc />
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new NewtonsoftJsonDispatchFormatter(operationDescription, endpoint);
        }

        /// <inheritdoc />
        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new NewtonsoftJsonDispatchFormatter(operationDescription, endpoint);
        }
    }
}
