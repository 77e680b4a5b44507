using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.WPF.Templates.VisualInspections;

/// <summary>
/// Provides partial class support for the <see cref="VisualInspectionsTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines event handlers
/// for UI interactions within the <see cref="VisualInspectionsView"/>.
/// </summary>
public partial class VisualInspectionsTemplate
{
    /// <summary>
    /// Handles the <see cref="Control.PreviewMouseWheel"/> event to implement custom scrolling behavior
    /// for the inspection instructions list. Redirects mouse wheel events to the nearest parent <see cref="ScrollViewer"/>.
    /// </summary>
    /// <param name="sender">The <see cref="TreeView"/> raising the event.</param>
    /// <param name="e">Event arguments containing mouse wheel data.</param>
    /// <remarks>
    /// Inspects the visual tree for a parent <see cref="ScrollViewer"/> and forwards scroll events,
    /// marking the event as handled to prevent double-handling. Ensures smooth scrolling for nested containers.
    /// </remarks>
    private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Skips wheel input that another handler has already consumed.
        if (e.Handled)
            return;

        // The wheel is consumed before the lookup, so the tree does not scroll itself even when no
        // parent ScrollViewer is found.
        e.Handled = true;
        var scrollViewer = FindVisualParent<ScrollViewer>((DependencyObject)sender);
        if (scrollViewer == null) 
            return;

        // A new MouseWheel (bubbling) args object is built because the original belongs to the
        // preview route and is already handled. Source stays the tree so handlers see where the
        // wheel came from.
        var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
            Source = sender
        };
        // Raised on the ScrollViewer itself, so it bubbles from there upward and the tree's own
        // inner ScrollViewer is bypassed.
        scrollViewer.RaiseEvent(args);
    }

    /// <summary>
    /// Traverses the visual tree to find the closest ancestor of a specified type.
    /// </summary>
    /// <typeparam name="T">The type of parent element to find (e.g., ScrollViewer).</typeparam>
    /// <param name="child">The child DependencyObject to start searching from.</param>
    /// <returns>The closest parent of type <typeparamref name="T"/>, or null if none is found.</returns>
    /// <remarks>
    /// Used for locating layout or scrolling containers in the UI hierarchy (e.g., for mouse wheel redirection).
    /// </remarks>
    private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        // The search starts at the child itself, so a child that already is a T is returned. The
        // walk ends at the visual root and returns null there.
        var parent = child;
        while (parent != null)
        {
            if (parent is T typedParent)
                return typedParent;
            parent = VisualTreeHelper.GetParent(parent);
        }
        return null;
    }

    /// <summary>
    /// Handles mouse left button clicks on borders to toggle tree view item expansion state.
    /// </summary>
    /// <param name="sender">The clicked Border element.</param>
    /// <param name="e">Event arguments for the mouse button event.</param>
    /// <remarks>
    /// Toggles the expansion of the parent TreeViewItem when valid conditions are met:
    /// - The border contains a TreeViewItem as its templated parent
    /// </remarks>
    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is not Border border) 
            return;

        // A Border only has a TreeViewItem as TemplatedParent when it sits inside that item's
        // control template; other Borders are ignored.
        if (border.TemplatedParent is not TreeViewItem treeViewItem) 
            return;

        treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        // Marked handled so outer handlers that skip handled input do not react to the same press.
        e.Handled = true;
    }
}
