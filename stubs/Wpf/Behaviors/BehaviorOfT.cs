// Stands in for Microsoft.Xaml.Behaviors.Wpf's Behavior<T> (Microsoft.Xaml.Behaviors), which is not served here.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// A behavior that only attaches to elements of type <typeparamref name="T"/>.
/// </summary>
public abstract class Behavior<T> : Behavior
    where T : DependencyObject
{
    protected Behavior()
        : base(typeof(T))
    {
    }

    protected new T AssociatedObject => (T)base.AssociatedObject!;
}
