using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.WPF.Templates.History.DataTemplates;

/// <summary>
/// Provides partial class support for the <see cref="AutomaticScriptDataDialogTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines event handlers
/// for UI interactions within the History view.
/// </summary>
public partial class AutomaticScriptDataDialogTemplate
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
    /// The custom handler ensures consistent scrolling behavior when:
    /// - The ListBox is embedded in multiple nested containers
    /// - The ListBox doesn't have its own internal ScrollViewer
    /// - Scrolling should be handled by the outermost scroll container
    /// </remarks>
    private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled)
            return;

        // Consumed before looking for a parent, so the ListBox's own scrolling never runs, even
        // when no ScrollViewer is found.
        e.Handled = true;
        // The walk goes upward from the ListBox, so its templated internal ScrollViewer is never
        // picked.
        var scrollViewer = FindVisualParent<ScrollViewer>((DependencyObject)sender);
        if (scrollViewer == null)
            return;

        // A new bubbling MouseWheel event is raised because the original preview args are already
        // marked handled. Source stays the ListBox.
        var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
            Source = sender
        };
        scrollViewer.RaiseEvent(args);
    }

    /// <summary>
    /// Traverses the Visual Tree to find the closest parent element of a specified type.
    /// This method walks up the visual hierarchy from the given child element until it finds
    /// an ancestor that matches the requested type.
    /// </summary>
    /// <typeparam name="T">The type of parent element to find (e.g., <see cref="ScrollViewer"/>).</typeparam>
    /// <param name="child">The child <see cref="DependencyObject"/> to start the search from.</param>
    /// <returns>
    /// The closest parent of type <typeparamref name="T"/> if found; otherwise, null.
    /// </returns>
    private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        // Starts at the child itself. Null comes back when the visual root is passed without a
        // match.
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
