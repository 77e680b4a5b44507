using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.WPF.Templates.History;

/// <summary>
/// Provides partial class support for the <see cref="HistoryTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines event handlers
/// for UI interactions within the History view.
/// </summary>
public partial class HistoryTemplate
{
    /// <summary>
    /// Handles the <see cref="PreviewMouseWheel"/> event to implement custom scrolling behavior
    /// for the ListBox control. This method redirects mouse wheel events to the parent <see cref="ScrollViewer"/>
    /// when the ListBox is part of a larger scrollable container.
    /// </summary>
    /// <param name="sender">The <see cref="ListBox"/> control raising the event.</param>
    /// <param name="e">Event arguments containing mouse wheel data.</param>
    /// <remarks>
    /// This implementation:
    /// 1. Checks if the event has already been handled to prevent double-handling
    /// 2. Locates the nearest parent <see cref="ScrollViewer"/> in the visual tree
    /// 3. Re-triggers the mouse wheel event on the parent viewer
    /// 4. Marks the original event as handled
    /// 
    /// This ensures consistent scrolling behavior when:
    /// - The ListBox is embedded in multiple nested containers
    /// - The ListBox doesn't have its own internal ScrollViewer
    /// - Scrolling should be handled by the outermost scroll container
    /// </remarks>
    private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled)
            return;

        // Consumed first, so the ListBox never scrolls on its own, including when no ScrollViewer
        // is found above it.
        e.Handled = true;
        // Searches from the ListBox upward, so its internal ScrollViewer, which is a descendant,
        // is never chosen.
        var scrollViewer = FindVisualParent<ScrollViewer>((DependencyObject)sender);
        if (scrollViewer == null)
            return;

        // A fresh bubbling MouseWheel event is needed; the original args belong to the preview
        // route and are already handled. Delta and timestamp carry over unchanged.
        var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
            Source = sender
        };
        scrollViewer.RaiseEvent(args);
    }

    /// <summary>
    /// Traverses the Visual Tree to find the closest parent element of a specified type.
    /// </summary>
    /// <typeparam name="T">The type of parent element to find (e.g., ScrollViewer).</typeparam>
    /// <param name="child">The child DependencyObject to start the search from.</param>
    /// <returns>
    /// The closest parent of type <typeparamref name="T"/> if found; otherwise, null.
    /// </returns>
    /// <remarks>
    /// Used primarily for locating layout containers in the UI hierarchy to implement
    /// custom scrolling behavior or parent-child interactions in the History module.
    /// </remarks>
    private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        // Returns the child when it already is a T. Returns null once the walk passes the visual
        // root.
        var parent = child;
        while (parent != null)
        {
            if (parent is T typedParent)
                return typedParent;
            parent = VisualTreeHelper.GetParent(parent);
        }
        return null;
    }
}
