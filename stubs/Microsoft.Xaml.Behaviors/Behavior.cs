// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package (not served): the Behavior<T> base that
// HorizontalScroll derives from, attached through Interaction.Behaviors in a view.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A behaviour attached to one element of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
