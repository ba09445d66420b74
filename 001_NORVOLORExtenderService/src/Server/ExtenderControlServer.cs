namespace NORVOLOR.Extender.Server
{
    /// <summary>
    /// The WCF service that ExtenderNTService hosts, serving the IXSyncAcquisition operations. WCF
    /// creates one for each client session through the public XSyncAcquisition constructor, so the
    /// licence check applies: when the module is not licensed the constructor throws, and the
    /// client receives that refusal as a fault.
    /// </summary>
    public class ExtenderControlServer : XSyncAcquisition.XSyncAcquisition
    {
    }
}
