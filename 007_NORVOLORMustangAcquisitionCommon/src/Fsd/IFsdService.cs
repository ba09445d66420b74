/*
 * WCF contract for starting, stopping, pausing and resuming FSD acquisition, also callable as REST
 * GET requests that return JSON. Every operation reads the access token id from the atid query
 * parameter and declares ComponentManagementFault and FrameworkComponentFault as its faults.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
	[ServiceContract(Name = "IFsdService", Namespace = "http://acquisition.example/saturn/fsd")]
	public interface IFsdService : IFunctionalModuleServiceBase, IKeepAliveService
	{
		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "start?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		void StartAcquisition(string accessTokenId);

		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "stop?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		void StopAcquisition(string accessTokenId);

		/// <summary>
		/// The routes here are trypauseacquisition and tryresumeacquisition, while IImagingService
		/// uses trypause and tryresume, so URLs cannot be shared between the two services. Both
		/// operations return a bool, unlike start and stop, which return nothing.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "trypauseacquisition?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		bool TryPauseAcquisition(string accessTokenId);

		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "tryresumeacquisition?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		bool TryResumeAcquisition(string accessTokenId);
	}
}
