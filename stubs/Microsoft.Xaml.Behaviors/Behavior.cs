// Stand-in for Microsoft.Xaml.Behaviors (the XAML behaviors library for WPF; not served by any package registry here):
// Behavior and Behavior<T>, attached to an element from code. Only the members the app uses.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A piece of behaviour attached to one element: OnAttached runs once it is attached, OnDetaching before it leaves.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>
        /// The element the behavior is attached to, or null.
        /// </summary>
        protected DependencyObject AssociatedObject => associatedObject;

        /// <summary>
        /// Attaches the behavior to an element of the type it is made for; a behavior serves one element at a time.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"The behavior can only be attached to a {associatedType.Name}.");

            associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Detaches the behavior from its element.
        /// </summary>
        public void Detach()
        {
            if (associatedObject == null)
                return;
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behavior for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// The element the behavior is attached to, or null.
        /// </summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
