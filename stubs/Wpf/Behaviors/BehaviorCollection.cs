// Stands in for Microsoft.Xaml.Behaviors.Wpf's BehaviorCollection (Microsoft.Xaml.Behaviors), which is not served here.
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// The behaviors of one element: each behavior added is attached to the element, each removed is
/// detached.
/// </summary>
public sealed class BehaviorCollection : Collection<Behavior>
{
    private readonly DependencyObject owner;

    internal BehaviorCollection(DependencyObject owner)
    {
        this.owner = owner;
    }

    protected override void InsertItem(int index, Behavior item)
    {
        base.InsertItem(index, item);
        item.Attach(owner);
    }

    protected override void SetItem(int index, Behavior item)
    {
        this[index].Detach();
        base.SetItem(index, item);
        item.Attach(owner);
    }

    protected override void RemoveItem(int index)
    {
        this[index].Detach();
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        foreach (var behavior in this)
            behavior.Detach();
        base.ClearItems();
    }
}
