/*
 * Serves one property bag per WCF session, exchanging all data as JSON strings. Setting the bag
 * provider subscribes to the bag's collection and property change events, and each event is
 * serialized and pushed to the session's callback client. The contract methods fetch the bag from
 * the provider on each call, strip an optional "/propertybag/property/" prefix from ids, and
 * return JSON of the resulting object info. Dispose clears the provider, and that removes the
 * event handlers.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

using Microsoft.Practices.EnterpriseLibrary.Validation;

// Need this to "communicate" with the Console app: log4net.LogManager.GetLogger("DataAcquisitionSessionBase"); 
// "log4net" contains public interface for users of log4net framework
using log4net;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF {
   // No transaction ID; listen from all clients that connect.
   // No syncing. Use the "Reentrant" thing here to being able to do event callbacks without causing deadlocks.
   [System.ServiceModel.ServiceBehavior(
      InstanceContextMode = InstanceContextMode.PerSession,
      ConcurrencyMode = ConcurrencyMode.Reentrant,
      UseSynchronizationContext = false)]

   // The Dispose is needed IF the instance context mode is "PerSession"
   public class PropertyBagWCFService : System.IDisposable, IPropertyBagContractWCF { // JSON &  HTTP

      /// <summary>
      /// Errors from SetWriteCollection are written to the logger named "Console".
      /// </summary>
      static readonly ILog logConsole = LogManager.GetLogger("Console");

      #region Constructor

      /// <summary>
      /// The provider is set before the client, so the event handlers are attached before Client is
      /// assigned.
      /// </summary>
      public PropertyBagWCFService(IPropertyBagProvider bagProvider, IPropertyBagCallbackContractWCF client) {
         this.BagProvider = bagProvider;
         this.Client = client;
      }

      /// <summary>
      /// This constructor is used when the client is not a WCF service.
      /// </summary>
      /// <param name="bagProvider"></param>
      internal PropertyBagWCFService(IPropertyBagProvider bagProvider) {
         // Client stays unset with this constructor.
         this.BagProvider = bagProvider;
      }

      #endregion Constructor

      #region Properties

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Used during WCF service instantiation?")]
      internal IPropertyBagCallbackContractWCF Client { get; set; }

      private IPropertyBagProvider bagProvider;

      /// <summary>
      /// Reads PropertyBag on the provider both when attaching and when detaching, so the handlers
      /// are removed from whatever bag the provider returns at that time.
      /// </summary>
      private IPropertyBagProvider BagProvider {
         get {
            return bagProvider;
         }
         set {
            if (BagProvider != null) {
               BagProvider.PropertyBag.CollectionChanged -= PropertyBag_CollectionChanged;
               BagProvider.PropertyBag.PropertyChanged -= PropertyBag_PropertyChanged;
            }
            bagProvider = value;
            if (BagProvider != null) {
               BagProvider.PropertyBag.CollectionChanged += PropertyBag_CollectionChanged;
               BagProvider.PropertyBag.PropertyChanged += PropertyBag_PropertyChanged;
            }
         }
      }
      #endregion Properties

      #region IDispose

      /// <summary>
      /// Clearing the provider through the property setter detaches both handlers from the bag.
      /// </summary>
      private void Dispose(bool disposing) {
         if (disposing) {
            // This will cause the PropertyBag_PropertyChanged to be unsubscribed
            BagProvider = null;
         }
      }
      #endregion IDispose

      #region Interface implementation

      private void PropertyBag_CollectionChanged(object sender, PropertyCollectionChangedEventArgs args) {
         // The event args of a collection change are sent together as one JSON array.
         string s = JsonHelper.ToJson(args.PropertyChangedEventArgs.Cast<object>().ToArray());

         // Using Task.Factory slows things down
         Client.PropertyBagEvent(s);
      }

      private void PropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e) {
         // A single property change is wrapped in a one-element array, so the client receives an
         // array for both kinds of event.
         string s = JsonHelper.ToJson(new object[] { e });

         // Using Task.Factory slows things down
         Client.PropertyBagEvent(s);
      }
      #endregion Interface

      #region IPropertyBagContract Members

      // Dispose the agent
      public void Dispose() {
         Dispose(true /*fDisposing*/);
         GC.SuppressFinalize(this);
      }

      public string GetAvailableObjects(bool rootonly) {
         // rootonly chooses between only top-level objects and the full tree of objects with their
         // descendants.
         IPropertyBag bag = bagProvider.PropertyBag;

         PropertyObjectInfo[] objects;
         if (rootonly) {
            objects = bag.GetAvailableObjects();
         }
         else {
            objects = bag.GetAvailableObjectsAndDescendants();
         }
         return JsonHelper.ToJson(objects);
      }

      public string GetObjectsByIds(string[] ids) {
         // Each id string becomes a PropertyPath, and all the objects are fetched in one call.
         return JsonHelper.ToJson(bagProvider.PropertyBag.GetObjects(ids.Select(p => new PropertyPath(p)).ToArray()));
      }

      public bool ExecuteObject(string id) {
         if (id == null) {
            throw new ArgumentNullException("id");
         }

         // The prefix test ignores case, e.g. "/PropertyBag/Property/Execute/Pump/Start" becomes
         // "Pump/Start".
         if (id.ToUpperInvariant().StartsWith("/propertybag/property/execute/", StringComparison.OrdinalIgnoreCase)) {
            id = id.Substring("/propertybag/property/execute/".Length);
         }

         // TimeSpan.MaxValue is passed as the execution timeout.
         bool success = bagProvider.PropertyBag.ExecuteObject<string>(id, TimeSpan.MaxValue);
         return success;
      }

      public string GetObject(string id) {
         IPropertyBag bag = bagProvider.PropertyBag;

         if (id == null) {
            throw new ArgumentNullException("id");
         }

         // Remove the prefix "/propertybag/property/" if it is the first thing in the path
         if (id.ToUpperInvariant().StartsWith("/propertybag/property/", StringComparison.OrdinalIgnoreCase)) {
            // For example, "/propertybag/property/Pump/Speed" becomes "Pump/Speed"; an id without
            // the prefix is used unchanged.
            id = id.Substring("/propertybag/property/".Length);
         }

         PropertyObjectInfo info = bag.FindObject(id);
         return JsonHelper.ToJson(info);
      }

      public string SetObject(string id, string value) {
         if (id == null) {
            throw new ArgumentNullException("id");
         }

         // Remove the prefix "/propertybag/property/" if it is the first thing in the path
         if (id.ToUpperInvariant().StartsWith("/propertybag/property/", StringComparison.OrdinalIgnoreCase)) {
            id = id.Substring("/propertybag/property/".Length);
         }

         IPropertyBag bag = bagProvider.PropertyBag;


         // A null value skips the write, but the current object info is still returned.
         if (value != null) {
            // The value is handed to the bag as JSON text, and the bag decodes it.
            bag.SetValue((PropertyPath)id, value, ValueEncoding.Json);
         }


         PropertyObjectInfo info = bag.FindObject(id);
         return JsonHelper.ToJson(info);
      }

      public bool SetWriteCollection(string parameter) {
         IPropertyBag bag = bagProvider.PropertyBag;

         if (parameter != null) {
            // A null parameter, or JSON that deserializes to null, skips the write and returns
            // false.
            WriteCollection.PropertyObjectIdValuePair[] pairs = JsonHelper.FromJsonString<WriteCollection.PropertyObjectIdValuePair[]>(parameter);
            if (pairs != null) {
               WriteCollection.PropertyObjectCollection collection = bag.CreateWriteCollection();
               collection.AddRange(pairs);

               var validationResults = new ValidationResults();
               Task<bool> task = bag.SetWriteCollectionAsync(collection, validationResults);
               // The result is checked only when the write finished synchronously; only in that
               // case are validation errors logged, one "key: message" per line.
               if (task.IsCompleted) {
                  if (!task.Result) {
                     logConsole.ErrorFormat("Error Setting the write collection: {0}", string.Join(Environment.NewLine, validationResults.Select(r => r.Key + ": " + r.Message)));
                  }

                  return task.Result;
               }
               else {
                  // A write that is still pending is reported as true without waiting for its
                  // outcome.
                  return true;
               }

            }

         }

         return false;

      }

      #endregion IPropertyBagContract Members
   }
}
