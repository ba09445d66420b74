/*
 * Declares a WCF service contract that exposes EBSD controller commands as REST endpoints, grouped
 * into camera acquisition, detector insertion, stage and tilt operations. Every operation is bound
 * to an HTTP GET whose query string carries an access token id under "atid", plus at most one
 * further argument. The URI template binds each argument as raw text, so values such as buffer
 * counts, positions, elevations and angles reach the implementation unparsed. Each operation
 * returns JSON and declares the same two fault contracts, ComponentManagementFault and
 * FrameworkComponentFault, as its typed failure channel.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    /// <summary>
    /// Defines the interface for the EBSD controller service
    /// </summary>
    [ServiceContract(Namespace = "http://acquisition.example/saturn/ebsd",
        Name = "IEbsdControllerService")]
    public interface IEbsdControllerService : IFunctionalModuleServiceBase, IKeepAliveService
    {
        #region Camera
        /// <summary>
        /// A request such as "requeuebuffers?atid=T&amp;numberofbuffers=4" binds the text "4" to
        /// numberOfBuffers; the contract itself does no numeric check, so non-numeric text reaches
        /// the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "requeuebuffers?atid={accessTokenId}&numberofbuffers={numberOfBuffers}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void RequeueBuffers(string accessTokenId, string numberOfBuffers);

        /// <summary>
        /// The acquisition mode arrives as free text from the "mode" query parameter rather than as
        /// an enum, so validating it is left to the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "startacquisition?atid={accessTokenId}&mode={acquisitionMode}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void StartAcquisition(string accessTokenId, string acquisitionMode);

        /// <summary>
        /// Takes only the token, with no mode or reason argument.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "stopacquisition?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void StopAcquisition(string accessTokenId);

        /// <summary>
        /// This is the only operation in the contract that returns a value, so a caller can learn
        /// whether the pause took effect from the returned bool, serialized as JSON.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "trypauseacquisition?atid={accessTokenId}&reason={pauseReason}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        bool TryPauseAcquisition(string accessTokenId, string pauseReason);

        /// <summary>
        /// Unlike the pause call, this returns nothing, so the caller gets no success flag; a
        /// failure can surface only as one of the two declared faults or not at all.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tryresumeacquisition?atid={accessTokenId}&reason={resumeReason}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void TryResumeAcquisition(string accessTokenId, string resumeReason);
        #endregion

        #region Detector
        /// <summary>
        /// Takes only the token; the request names no individual soft stop.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "clearallsoftstops?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void ClearAllSoftStops(string accessTokenId);
        
        /// <summary>
        /// Takes only the token.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "homedetector?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void HomeDetector(string accessTokenId);
        
        /// <summary>
        /// Carries no target position, unlike InsertTo, which passes one as a "position" query
        /// value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "insert?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void Insert(string accessTokenId);

        /// <summary>
        /// The position is passed as text, for example "insertto?atid=T&amp;position=12.5" binds
        /// "12.5"; the contract states no unit or range.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "insertto?atid={accessTokenId}&position={position}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void InsertTo(string accessTokenId, string position);

        /// <summary>
        /// Takes only the token, mirroring Insert.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "retract?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void Retract(string accessTokenId);

        /// <summary>
        /// The request carries no position value, so whatever position gets stored as the insertion
        /// soft stop is decided entirely by the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "setinsertionsoftstopposition?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void SetInsertionSoftStopPosition(string accessTokenId);

        /// <summary>
        /// Takes only the token.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "stopinsertion?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void StopInsertion(string accessTokenId);
        
        /// <summary>
        /// Clears all alerts at once; the request names no individual alert.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "clearallproximityalerts?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void ClearAllProximityAlerts(string accessTokenId);
        #endregion

        #region Stage
        /// <summary>
        /// Elevation arrives as text from the "elevation" query parameter; the contract states no
        /// unit or range.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "setelevation?atid={accessTokenId}&elevation={elevation}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void SetElevation(string accessTokenId, string elevation);

        /// <summary>
        /// Like the insertion variant, this passes no position value, so the stored tilt soft stop
        /// is decided by the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settiltsoftstopposition?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void SetTiltSoftStopPosition(string accessTokenId);
        #endregion

        #region TiltHandling
        /// <summary>
        /// Takes only the token.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "stoptilt?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void StopTilt(string accessTokenId);

        /// <summary>
        /// Carries no step size or target; only the token is sent.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tiltdown?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void TiltDown(string accessTokenId);

        /// <summary>
        /// The angle is passed as text, for example "tiltto?atid=T&amp;angle=70" binds "70"; the
        /// contract states no unit or range.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tiltto?atid={accessTokenId}&angle={angle}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void TiltTo(string accessTokenId, string angle);

        /// <summary>
        /// Takes only the token, mirroring TiltDown.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tiltup?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        void TiltUp(string accessTokenId);
        #endregion
    }
}
