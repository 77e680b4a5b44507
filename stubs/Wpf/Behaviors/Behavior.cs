// Stands in for Microsoft.Xaml.Behaviors.Wpf's Behavior (Microsoft.Xaml.Behaviors), which is not served here.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// A piece of reusable logic attached to one element through <see cref="Interaction.GetBehaviors"/>.
/// </summary>
public abstract class Behavior : DependencyObject
{
    private readonly Type associatedType;

    protected Behavior(Type associatedType)
    {
        this.associatedType = associatedType;
    }

    protected DependencyObject? AssociatedObject { get; private set; }

    /// <summary>
    /// Attaches to <paramref name="dependencyObject"/>; a behavior serves one element at a time.
    /// </summary>
    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, AssociatedObject))
            return;
        if (AssociatedObject is not null)
            throw new InvalidOperationException("The behavior is already attached to another element.");
        if (!associatedType.IsInstanceOfType(dependencyObject))
            throw new InvalidOperationException($"The behavior cannot be attached to {dependencyObject.GetType().Name}; it needs {associatedType.Name}.");

        AssociatedObject = dependencyObject;
        OnAttached();
    }

    public void Detach()
    {
        if (AssociatedObject is null)
            return;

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
