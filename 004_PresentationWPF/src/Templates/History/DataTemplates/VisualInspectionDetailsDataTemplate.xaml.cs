using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.ViewModel.ViewModels;

namespace Presentation.WPF.Templates.History.DataTemplates;

/// <summary>
/// Provides partial class support for the <see cref="VisualInspectionDetailsDataTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines event handlers
/// for UI interactions within the History view.
/// </summary>
public partial class VisualInspectionDetailsDataTemplate
{
    /// <summary>
    /// Handles the <see cref="PreviewMouseWheel"/> event to enable custom scrolling behavior for the TreeView.
    /// Redirects mouse wheel events to the parent <see cref="ScrollViewer"/> for consistent scrolling in nested containers.
    /// </summary>
    /// <param name="sender">The <see cref="TreeView"/> control raising the event.</param>
    /// <param name="e">Event arguments containing mouse wheel data.</param>
    /// <remarks>
    /// Ensures TreeView hierarchy scrolling works correctly when embedded in a scrollable parent. Checks for pre-handled events, traverses the visual tree to find a <see cref="ScrollViewer"/>, and propagates the event to the parent viewer.
    /// </remarks>
    private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled)
            return;

        // Consumed first, so the TreeView does not scroll itself even if no ScrollViewer lies
        // above it.
        e.Handled = true;
        // The upward walk starts at the TreeView, so its internal ScrollViewer, a descendant, is
        // skipped.
        var scrollViewer = FindVisualParent<ScrollViewer>((DependencyObject)sender);
        if (scrollViewer == null) 
            return;

        // Built as a bubbling MouseWheel event because the original preview args are already
        // handled. Delta and timestamp are copied as they are.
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
        // The child itself counts as a match. Null is returned once the visual root is passed.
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
    /// - The border's data context is an InstructionResultViewModel with child instructions
    /// - The border contains a TreeViewItem as its templated parent
    /// </remarks>
    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only rows whose view model has sub-instructions toggle. Clicks on leaf rows return
        // without marking the press handled, so they keep the normal TreeViewItem handling.
        if (sender is not Border border || border.DataContext is not InstructionResultViewModel { HasSubInstructions: true })
            return;

        // True only for a Border inside a TreeViewItem's control template.
        if (border.TemplatedParent is not TreeViewItem treeViewItem) 
            return;

        treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        // Handled so outer handlers that skip handled input ignore this click.
        e.Handled = true;
    }
}
