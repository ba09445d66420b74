/*
 * Marks a service member for invocation as a server-sent event and holds a URI template string for
 * it. The attribute implements the operation-behavior interface, but each of its four members
 * throws NotSupportedException, so its only state is the template, read and written through a
 * plain property.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.Runtime;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.ServiceModel.Web;

    /// <summary>
    /// Define a service method to be invoked as a Server-Sent Event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Delegate, AllowMultiple = false)]
    public sealed class WebServerSentEventInvokeAttribute : Attribute, IOperationBehavior
    {
        /// <summary>
        /// Backing store for UriTemplate; null until the property setter assigns it.
        /// </summary>
        private string uriTemplate;

        /// <summary>
        /// Explicit implementation, so these members are reachable only through an
        /// IOperationBehavior reference.
        /// </summary>
        void IOperationBehavior.AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
            throw new NotSupportedException();
        }

        void IOperationBehavior.ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            throw new NotSupportedException();
        }

        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            throw new NotSupportedException();
        }

        void IOperationBehavior.Validate(OperationDescription operationDescription)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the template string; the attribute stores it as given, with no parsing or
        /// validation.
        /// </summary>
        public string UriTemplate
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return this.uriTemplate; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { this.uriTemplate = value; }
        }
    }
}
