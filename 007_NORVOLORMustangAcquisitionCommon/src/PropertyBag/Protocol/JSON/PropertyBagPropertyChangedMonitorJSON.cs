using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;

using System.Net;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON {
   /// <summary>
   /// Monitor whose provider connects over HTTP/JSON and is owned and disposed by this monitor.
   /// </summary>
   public class PropertyBagPropertyChangedMonitorJSON : PropertyBagPropertyChangedMonitor {
      private PropertyBagProviderJSON propertyBagProvider;

      // This constructor is return internally in the Create method
      public PropertyBagPropertyChangedMonitorJSON(PropertyBagProviderJSON propertyBagProvider) : base(propertyBagProvider) {
         this.propertyBagProvider = propertyBagProvider;
      }

      public static PropertyBagPropertyChangedMonitor Create(IPEndPoint endPoint, string clientName, string componentId, ComponentCategory componentCategory) {
         return new PropertyBagPropertyChangedMonitorJSON(new PropertyBagProviderJSON(endPoint, clientName, componentId, componentCategory));
      }

      /// <summary>
      /// Calls the base Dispose, which completes observers and detaches the handler from the bag,
      /// then releases the provider.
      /// </summary>
      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
         if (disposing) {
            if (propertyBagProvider != null) {
               propertyBagProvider.Dispose();
               propertyBagProvider = null;
            }
         }
      }
   }
}
