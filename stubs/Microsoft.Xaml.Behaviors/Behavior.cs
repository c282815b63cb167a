// Stand-in for the package Microsoft.Xaml.Behaviors.Wpf (not served by the registry here): only
// the Behavior base classes that the three behaviours of 002 derive from (AssociatedObject,
// OnAttached, OnDetaching, and Attach/Detach that set the object). Nothing in the code attaches
// them through Interaction.Behaviors, so that collection is not stood in for.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => this.associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, this.associatedObject))
                return;
            if (this.associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException("The behavior cannot be attached to this type.");
            this.associatedObject = dependencyObject;
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();
            this.associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
