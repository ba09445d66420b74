using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

using System;
using System.Net;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON {
   public class PropertyBagProviderJSON : IPropertyBagProvider, IDisposable {
      private static readonly Uri COMPONENTS = new Uri("components", UriKind.Relative);
      private string owner;
      private string componentId;
      private ComponentCategory componentCategory;
      private AccessToken accessToken;
      private Uri serverUri;

      private PropertyBagWebClientJSON propertyBag;

      public PropertyBagProviderJSON(
       IPEndPoint endPoint,
       string clientName,
       string componentId,
       ComponentCategory componentCategory
       ) {
         this.componentId = componentId;
         this.componentCategory = componentCategory;
         // For client name "Viewer" this gives "Viewer, m:<machine>, u:<user>"; a part whose
         // lookup throws is left out.
         this.owner = CreateOwnerString(clientName);
         Uri webserverUri = CreateWebserverUri(endPoint);
         serverUri = new Uri(webserverUri, COMPONENTS);
      }

      public IPropertyBag PropertyBag {
         get {
            if (this.propertyBag == null) {
               // Connection is deferred to the first read. If access or client creation throws,
               // propertyBag stays null and the next read tries again.
               try {
                  // First access the component...
                  IComponentManagerService client = CreateManagementChannel();
                  accessToken = AccessComponent(client, componentId, componentCategory);

                  // The bag client is identified by the token id string, the same token that
                  // Dispose later releases.
                  propertyBag = new PropertyBagWebClientJSON(owner, accessToken.TokenId.ToString(), serverUri);

               }
               catch (Exception) {
                  throw;
               }
            }
            return propertyBag;
         }
      }

      private IComponentManagerService CreateManagementChannel() {
         WebClientFactory<IComponentManagerService> factory = new WebClientFactory<IComponentManagerService>(serverUri);
         return factory.CreateChannel();
      }

      private AccessToken AccessComponent(
         IComponentManagerService componentManagerService,
         string componentId,
         ComponentCategory componentCategory
         ) {
         // The category is sent as its enum name and the owner string records who holds the
         // access.
         AccessToken accessToken = componentManagerService.AccessComponent(
            componentId,
            componentCategory.ToString(),
            owner);

         return accessToken;
      }


      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Rule should go away")]
      private static void UnAccessComponent(
         IComponentManagerService componentManagerService,
         AccessToken accessToken
         ) {
         try {
            // Any failure while releasing is swallowed, so disposal continues to dispose the bag.
            componentManagerService.ReleaseComponent(accessToken.TokenId.ToString());
         }
         catch {
            // ignore it...
         }
      }


      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Rule should go away")]
      private static string CreateOwnerString(string clientName) {

         // Machine and user name are appended separately, each in its own try, so a failure of one
         // still keeps the other.
         StringBuilder sb = new StringBuilder(clientName);

         try {
            sb.AppendFormat(", m:{0}", Environment.MachineName);
         }
         catch {
            // Ignore it
         }
         try {
            sb.AppendFormat(", u:{0}", Environment.UserName);
         }
         catch {
            // Ignore it.
         }
         return sb.ToString();
      }

      private static Uri CreateWebserverUri(IPEndPoint endpoint) {

         System.UriBuilder b = new System.UriBuilder(
            Uri.UriSchemeHttp,
            endpoint.Address.ToString(),
            endpoint.Port);

         return b.Uri;
      }

      protected virtual void Dispose(bool disposing) {
         if (disposing) {
            if (this.propertyBag != null) {
               // Release goes through a new management channel, using the token stored when the
               // bag was created.
               UnAccessComponent(CreateManagementChannel(), accessToken);
               this.propertyBag.Dispose();
               this.propertyBag = null;
            }
         }
      }

      public void Dispose() {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}
