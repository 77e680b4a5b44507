using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.WPF.Templates.History.Reports;

/// <summary>
/// Provides partial class support for the <see cref="ReportTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines event handlers
/// for UI interactions within the History view.
/// </summary>
public partial class ReportTemplate
{
    /// <summary>
    /// Handles the <see cref="PreviewMouseWheel"/> event to implement custom scrolling behavior
    /// for the StackPanel. This method redirects mouse wheel events to the parent <see cref="ScrollViewer"/>
    /// when the StackPanel is part of a larger scrollable container.
    /// </summary>
    /// <param name="sender">The <see cref="StackPanel"/> raising the event.</param>
    /// <param name="e">Event arguments containing mouse wheel data.</param>
    /// <remarks>
    /// This implementation:
    /// 1. Checks if the event has already been handled to prevent double-handling
    /// 2. Locates the nearest parent <see cref="ScrollViewer"/> in the visual tree
    /// 3. Re-triggers the mouse wheel event on the parent viewer
    /// 4. Marks the original event as handled
    /// 
    /// The custom handler ensures consistent scrolling behavior when:
    /// - The StackPanel is embedded in multiple nested containers
    /// - Scrolling should be handled by the outermost scroll container
    /// </remarks>
    private void StackPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled)
            return;

        // Handled before the lookup, so wheel input over the panel is swallowed even when no
        // ScrollViewer is found.
        e.Handled = true;
        // A StackPanel has no scrolling of its own, so only an ancestor ScrollViewer can move the
        // content.
        var scrollViewer = FindVisualParent<ScrollViewer>((DependencyObject)sender);
        if (scrollViewer == null)
            return;

        // Re-raised as the bubbling MouseWheel event with the panel as Source, because the
        // original preview args are already handled. Delta keeps its sign and size.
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
        // The child itself is tested first. Null is returned when no ancestor of type T exists up
        // to the visual root.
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
