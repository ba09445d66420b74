/*
 * Declares a WCF debug contract for the Ed device that inherits diagnostic, keep-alive,
 * register-access and test operations and adds two JSON GET endpoints, each taking an access token
 * in the atid query parameter.
 */
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Web;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed
{
	[ServiceContract (Name = "IEdDeviceDebugService", Namespace = "http://vendor.example/saturn/framework/components/ed")]
    public interface IEdDeviceDebugService : IFrameworkComponentDiagnosticServiceBase, IKeepAliveService, IRegisterAcccessService, ITestService
	{
		/// <summary>
		/// Fires a diagnostic interrupt over HTTP GET and returns a JSON string; failures surface
		/// as either declared fault type.
		/// </summary>
		[OperationContract]
		[FaultContract (typeof (ComponentManagementFault))]
		[FaultContract (typeof (FrameworkComponentFault))]
		[SuppressMessage ("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Unknown")]
		[WebInvoke (Method = "GET", UriTemplate = "fire-diagnostic-interrupt?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		string FireDiagnosticInterrupt (string accessTokenId);

		/// <summary>
		/// Reads the acquisition status as JSON, with the access token passed the same way as for
		/// FireDiagnosticInterrupt.
		/// </summary>
		[OperationContract]
		[FaultContract (typeof (ComponentManagementFault))]
		[FaultContract (typeof (FrameworkComponentFault))]
		[WebInvoke (Method = "GET", UriTemplate = "acquisition-status?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		AcquisitionStatus GetAcquisitionStatus (string accessTokenId);
	}
}
