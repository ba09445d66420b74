using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Class MultiSelectBehaviour.
    /// </summary>
    /// <seealso cref="System.Windows.Interactivity.Behavior{NORVOLOR.Mustang.Controls.ColumnAwareDataGrid}" />
    public class MultiSelectBehaviour : Behavior<ColumnAwareDataGrid>
    {
        /// <summary>
        /// The selected items property
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems", typeof(IList), typeof(MultiSelectBehaviour),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedItemsPropertyChanged));

        /// <summary>
        /// The grid selection subscription
        /// </summary>
        private IDisposable gridSelectionSubscription;

        /// <summary>
        /// The selected items property subscription
        /// </summary>
        private IDisposable selectedItemsPropertySubscription;

        /// <summary>
        /// The ignore events
        /// </summary>
        private bool ignoreEvents;

        /// <summary>
        /// Gets or sets the selected items.
        /// </summary>
        /// <value>The selected items.</value>
        public IList SelectedItems
        {
            get { return (IList)this.GetValue(SelectedItemsProperty); }
            set { this.SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>
        /// Override this method to hook up functionality to the AssociatedObject.
        /// </remarks>
        protected override void OnAttached()
        {
            this.gridSelectionSubscription = Observable
                .FromEventPattern<SelectionChangedEventHandler, SelectionChangedEventArgs>(
                    eh => this.AssociatedObject.SelectionChanged += eh,
                    eh => this.AssociatedObject.SelectionChanged -= eh)
                .Subscribe(this.OnSelectionChangedFromUI);

            this.SynchroniseInitialSelection();
        }

        /// <summary>
        /// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the AssociatedObject.
        /// </remarks>
        protected override void OnDetaching()
        {
            if (this.gridSelectionSubscription != null)
            {
                this.gridSelectionSubscription.Dispose();
                this.gridSelectionSubscription = null;
            }

            if (this.selectedItemsPropertySubscription != null)
            {
                this.selectedItemsPropertySubscription.Dispose();
                this.selectedItemsPropertySubscription = null;
            }
        }

        /// <summary>
        /// Called when [selection changed from UI].
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnSelectionChangedFromUI(System.Reactive.EventPattern<SelectionChangedEventArgs> args)
        {
            // With no bound list, grid selection changes are dropped rather than stored.
            if (this.ignoreEvents || this.SelectedItems == null)
            {
                return;
            }

            // Adding to the bound list raises CollectionChanged, which would apply the same change
            // back to the grid. The flag lets that echo be ignored.
            this.ignoreEvents = true;

            foreach (var item in args.EventArgs.AddedItems)
            {
                this.SelectedItems.Add(item);
            }

            foreach (var item in args.EventArgs.RemovedItems)
            {
                this.SelectedItems.Remove(item);
            }

            this.ignoreEvents = false;
        }

        /// <summary>
        /// Called when [selection changed from binding].
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnSelectionChangedFromBinding(System.Reactive.EventPattern<NotifyCollectionChangedEventArgs> args)
        {
            // Throws if called off the UI thread. The ObserveOn in the subscription ensures this
            // handler runs on the dispatcher.
            this.Dispatcher.VerifyAccess();

            // A Move only reorders the list, so the grid selection stays as it is.
            if (args.EventArgs.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }

            // Changing the grid selection raises SelectionChanged. This flag stops that change
            // from being written back into the bound list.
            this.ignoreEvents = true;

            // Reset carries no item lists, so the grid selection is cleared instead. After a Clear
            // on the list, NewItems is null and the grid ends up with nothing selected.
            if (args.EventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                this.AssociatedObject.SelectedItems.Clear();
            }

            // A Replace carries both NewItems and OldItems, so both blocks can run for one event.
            if (args.EventArgs.NewItems != null)
            {
                foreach (var item in args.EventArgs.NewItems)
                {
                    if (!this.AssociatedObject.SelectedItems.Contains(item))
                    {
                        this.AssociatedObject.SelectedItems.Add(item);
                    }
                }
            }

            if (args.EventArgs.OldItems != null)
            {
                foreach (var item in args.EventArgs.OldItems)
                {
                    if (this.AssociatedObject.SelectedItems.Contains(item))
                    {
                        this.AssociatedObject.SelectedItems.Remove(item);
                    }
                }
            }

            this.ignoreEvents = false;
        }

        /// <summary>
        /// Initializes the subscription to the selected items collection.
        /// </summary>
        private void InitializeSelectedItems()
        {
            // Any change of the property, including to null, first detaches from the previous list
            // so it no longer drives the grid.
            if (this.selectedItemsPropertySubscription != null)
            {
                this.selectedItemsPropertySubscription.Dispose();
                this.selectedItemsPropertySubscription = null;
            }

            if (this.SelectedItems == null)
            {
                return;
            }

            var observableCollection = this.SelectedItems as INotifyCollectionChanged;

            if (observableCollection == null)
            {
                // Only a change-notifying list can be kept in step, so a plain IList is rejected
                // when it is assigned.
                throw new InvalidOperationException("The SelectedItems binding source must support INotifyCollectionChanged");
            }

            // Collection events are marshalled to the dispatcher, so a change made from another
            // thread is applied to the grid on the UI thread. The handler may run after the flag
            // that suppresses echoes has been reset, so the Contains checks below also prevent
            // items from being added twice.
            this.selectedItemsPropertySubscription = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    eh => observableCollection.CollectionChanged += eh,
                    eh => observableCollection.CollectionChanged -= eh)
                .ObserveOn(this.Dispatcher)
                .Subscribe(this.OnSelectionChangedFromBinding);
        }

        /// <summary>
        /// Called when [selected items property changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviour = d as MultiSelectBehaviour;
            if (behaviour == null)
            {
                return;
            }

            behaviour.InitializeSelectedItems();
        }

        /// <summary>
        /// Synchronises the initial selection.
        /// </summary>
        private void SynchroniseInitialSelection()
        {
            if (this.SelectedItems == null)
            {
                return;
            }

            // Without the flag, each item added here would be copied back into the list it came
            // from, duplicating it.
            this.ignoreEvents = true;

            // The additions are grouped into a single selection update.
            this.AssociatedObject.BeginUpdateSelectedItems();

            foreach (var item in this.SelectedItems)
            {
                this.AssociatedObject.SelectedItems.Add(item);
            }

            this.AssociatedObject.EndUpdateSelectedItems();

            this.ignoreEvents = false;
        }
    }
}
