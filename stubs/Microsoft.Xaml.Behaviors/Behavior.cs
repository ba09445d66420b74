// Stand-in for Microsoft.Xaml.Behaviors (not served by any registry): a behaviour attached to one
// object, and the Interaction.Behaviors collection that attaches behaviours declared in XAML.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A behaviour that is attached to a dependency object and told when it is attached and detached.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private DependencyObject associatedObject;

        /// <summary>Attaches the behaviour to an object.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behaviour is already attached.");
            }
            if (!IsValidTarget(dependencyObject))
            {
                throw new InvalidOperationException("The behaviour cannot be attached to a " + dependencyObject?.GetType().Name + ".");
            }
            associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>Detaches the behaviour from its object.</summary>
        public void Detach()
        {
            if (associatedObject != null)
            {
                OnDetaching();
                associatedObject = null;
            }
        }

        /// <summary>Gets the object the behaviour is attached to.</summary>
        protected DependencyObject AssociatedObjectCore => associatedObject;

        /// <summary>Tells whether the behaviour can be attached to an object.</summary>
        protected abstract bool IsValidTarget(DependencyObject dependencyObject);

        /// <summary>Called after the behaviour is attached.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called before the behaviour is detached.</summary>
        protected virtual void OnDetaching()
        {
        }

        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>
    /// A behaviour for objects of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        /// <summary>Gets the object the behaviour is attached to.</summary>
        public T AssociatedObject => (T)AssociatedObjectCore;

        /// <inheritdoc />
        protected override bool IsValidTarget(DependencyObject dependencyObject) => dependencyObject is T;
    }

    /// <summary>
    /// The behaviours of an object; each one added is attached to the object, each one removed detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Behavior behavior in e.OldItems)
                {
                    behavior.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (Behavior behavior in e.NewItems)
                {
                    behavior.Attach(owner);
                }
            }
        }
    }

    /// <summary>
    /// Declares behaviours on an element in XAML.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>Gets the behaviours of an object, creating the collection on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
