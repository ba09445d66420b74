using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON {
   /// <summary>
   /// Forwards the bag's PropertyChanged events to subscribed observers; each observer filters for
   /// one change type and one path.
   /// </summary>
   public class PropertyBagPropertyChangedMonitor : System.IObservable<PropertyObjectChangedEventArgs>, System.IDisposable {

      private class Unsubscriber : System.IDisposable {
         private List<System.IObserver<PropertyObjectChangedEventArgs>> _observers;
         private System.IObserver<PropertyObjectChangedEventArgs> _observer;

         public Unsubscriber(List<System.IObserver<PropertyObjectChangedEventArgs>> observers, System.IObserver<PropertyObjectChangedEventArgs> observer) {
            this._observers = observers;
            this._observer = observer;
         }

         public void Dispose() {
            // Removes only this subscription; disposing twice does nothing.
            lock (_observers) {
               if (_observer != null && _observers.Contains(_observer))
                  _observers.Remove(_observer);
            }
         }
      }

      private class Observer : System.IObserver<PropertyObjectChangedEventArgs> {
         private System.Action<object> action;
         private System.Action lostConnection;

         private PropertyObjectChangeType changeType;
         private PropertyPath propertyPath;

         public Observer(PropertyObjectChangeType changeType, PropertyPath propertyPath, System.Action<object> action, System.Action lostConnection) {
            this.changeType = changeType;
            this.propertyPath = propertyPath;
            this.action = action;
            this.lostConnection = lostConnection;
         }
         public void OnNext(PropertyObjectChangedEventArgs value) {
            // Both change type and full path must match, so one observer sees changes of exactly
            // one setting.
            if (this.changeType == value.ChangeType && this.propertyPath == value.FullPath) {
               action?.Invoke(value.State);
            }

         }

         public void OnCompleted() {
            lostConnection?.Invoke();
         }

         public void OnError(Exception error) {
         }
      }

      /// <summary>
      /// Attaches to the given bag immediately.
      /// </summary>
      public PropertyBagPropertyChangedMonitor(IPropertyBag propertyBag) {
         if (propertyBag == null) {
            throw new ArgumentNullException("propertyBag");
         }

         // The setter will also add the event handlers
         this.PropertyBag = propertyBag;
      }

      /// <summary>
      /// Defers getting the bag until the first subscription, so creating the monitor does not open
      /// a connection.
      /// </summary>
      public PropertyBagPropertyChangedMonitor(IPropertyBagProvider propertyBagProvider) {
         if (propertyBagProvider == null) {
            throw new ArgumentNullException("propertyBagProvider");
         }
         this.propertyBagProvider = propertyBagProvider;
      }

      public IDisposable SubscribeToPropertyChangedEvents(PropertyPath path, Action<object> action, Action lostConnection) {
         PropertyBagPropertyChangedMonitor.Observer observer = new PropertyBagPropertyChangedMonitor.Observer(PropertyObjectChangeType.PropertyValueChanged, path, action, lostConnection);
         return this.Subscribe(observer);
      }
      public IDisposable SubscribeToPropertyChangedEvents(PropertyPath path, Action<object> action, Action lostConnection, bool initialRaisePropertyChange) {
         if (initialRaisePropertyChange) {
            // The current value is read on the thread pool, so the action may run before or after
            // this method returns and may overlap a change notification.
            IPropertyBag bag = PropertyBag;
            Task.Run(() => {
               object value = bag.GetRawValue(path);
               action?.Invoke(value);
            });
         }
         PropertyBagPropertyChangedMonitor.Observer observer = new PropertyBagPropertyChangedMonitor.Observer(PropertyObjectChangeType.PropertyValueChanged, path, action, lostConnection);
         return this.Subscribe(observer);
      }

      #region Internal code that maintains the observer list.

      private void Client_PropertyChanged(object sender, PropertyObjectChangedEventArgs e) {
         // Iterates a snapshot of the list, so a subscribe or unsubscribe during a notification
         // does not disturb it.
         IObserver<PropertyObjectChangedEventArgs>[] snapshot;
         lock (observers) {
            snapshot = observers.ToArray();
         }
         foreach (var observer in snapshot) {
            observer.OnNext(e);
         }
      }

      // This only to be used internellay...............
      [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Cant avoid it")]
      private IPropertyBag PropertyBag {
         get {
            // First access pulls the bag from the provider, which also attaches the change handler
            // through the setter.
            if (propertyBag == null) {
               this.PropertyBag = propertyBagProvider.PropertyBag;
            }
            return propertyBag;

         }
         set {
            if (propertyBag != null) {
               propertyBag.PropertyChanged -= Client_PropertyChanged;
            }
            propertyBag = value;
            if (propertyBag != null) {
               propertyBag.PropertyChanged += Client_PropertyChanged;
            }
         }
      }
      private IPropertyBag propertyBag;

      private IPropertyBagProvider propertyBagProvider;

      private void initializeBag() {
         // "propertyBag" can be null if the consumer if the ActionProperty client is the Console app.
         // The member propertyBag is set in the property propertyBag. There the event handlers are also set.
         if (propertyBag == null) {
            this.PropertyBag = propertyBagProvider.PropertyBag;
         }
      }

      #endregion

      #region IObservable<IPropertyBagNotifications> Members

      /// <summary>
      /// Subscribes the specified observer.
      /// </summary>
      /// <param name="observer">The observer.</param>
      /// <returns></returns>
      public IDisposable Subscribe(IObserver<PropertyObjectChangedEventArgs> observer) {
         // The same observer added twice is stored once, yet each call still returns its own
         // Unsubscriber.
         lock (observers) {
            if (!this.observers.Contains(observer)) {
               // The bag is fetched only when the first observer arrives.
               if (observers.Count == 0) {
                  // Set up some initial stuff the first time there is an observer.
                  initializeBag();
               }

               this.observers.Add(observer);
            }
         }

         return new Unsubscriber(observers, observer);
      }
      #endregion
      List<IObserver<PropertyObjectChangedEventArgs>> observers = new List<IObserver<PropertyObjectChangedEventArgs>>();


      #region Disposing

      // Implement IDisposable.
      // Do not make this method virtual.
      // A derived class should not be able to override this method.
      public void Dispose() {
         // Call Dispose(true) to free resources.
         Dispose(true);
         // Suppress finalization.
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing) {
         if (disposing) {
            // OnCompleted lets each observer run its lostConnection callback before the bag is
            // detached. A snapshot is iterated, so a callback may dispose its subscription.
            IObserver<PropertyObjectChangedEventArgs>[] snapshot;
            lock (observers) {
               snapshot = observers.ToArray();
            }
            foreach (var observer in snapshot) {
               observer.OnCompleted();
            }
            // Assigning null detaches Client_PropertyChanged from the bag.
            this.PropertyBag = null;
         }
      }

      #endregion Disposing
   }
}
