// Stands in for MahApps.Metro's TreeHelper (MahApps.Metro.Controls): the visual-tree child search only.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls;

public static class TreeHelper
{
    /// <summary>
    /// Depth-first search of the visual tree below <paramref name="parent"/> for the first element
    /// of type <typeparamref name="T"/>; when <paramref name="childName"/> is given, the element's
    /// Name must match too. Returns null when nothing matches.
    /// </summary>
    public static T? FindChild<T>(this DependencyObject? parent, string? childName = null)
        where T : DependencyObject
    {
        if (parent is null)
            return null;

        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T typedChild &&
                (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                return typedChild;

            var found = FindChild<T>(child, childName);
            if (found is not null)
                return found;
        }

        return null;
    }
}
