// Stand-in for System.Windows.Interactivity (not served by any registry): a behaviour attached to one object,
// with the members the controls call, written from those callers.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behaviour that is attached to a dependency object and told when it is attached and detached.
    /// </summary>
    public abstract class Behavior<T> : Animatable
        where T : DependencyObject
    {
        /// <summary>Gets the object the behaviour is attached to.</summary>
        public T AssociatedObject { get; private set; }

        /// <summary>Attaches the behaviour to an object.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behaviour is already attached.");
            }
            AssociatedObject = dependencyObject as T ?? throw new InvalidOperationException(
                "The behaviour can only be attached to a " + typeof(T).Name + ".");
            OnAttached();
        }

        /// <summary>Detaches the behaviour from its object.</summary>
        public void Detach()
        {
            if (AssociatedObject != null)
            {
                OnDetaching();
                AssociatedObject = null;
            }
        }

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
}
