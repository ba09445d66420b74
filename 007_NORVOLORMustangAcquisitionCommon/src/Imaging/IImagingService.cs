/*
 * WCF contract for starting, stopping, pausing and resuming imaging acquisition, also exposed as
 * REST GET requests that return JSON. Each operation reads the access token id from the atid query
 * parameter and declares ComponentManagementFault and FrameworkComponentFault as its faults.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[ServiceContract(Name = "IImagingService", Namespace = "http://acquisition.example/saturn/components/imaging")]
	public interface IImagingService : IFunctionalModuleServiceBase, IKeepAliveService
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
		/// The routes are trypause and tryresume, shorter than the trypauseacquisition and
		/// tryresumeacquisition routes of IFsdService. Both return a bool, whereas start and stop
		/// return nothing.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "trypause?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		bool TryPauseAcquisition(string accessTokenId);

		[OperationContract]
		[FaultContract(typeof(ComponentManagementFault))]
		[FaultContract(typeof(FrameworkComponentFault))]
		[WebInvoke(Method = "GET", UriTemplate = "tryresume?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
		bool TryResumeAcquisition(string accessTokenId);
	}
}
