using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Presentation.WPF.Extensions;

namespace Presentation.WPF.Templates.Devices;

/// <summary>
/// Provides partial class support for the <see cref="RemoteDisplayTemplate"/> resource dictionary.
/// This file connects the XAML-defined resources to the code-behind logic and defines constants
/// and event handlers used in the <see cref="RemoteDisplayView"/>.
/// </summary>
public partial class RemoteDisplayTemplate
{
    /// <summary>
    /// These names must match the x:Name values in the template; a mismatch makes every zoom
    /// handler return without effect.
    /// </summary>
    private const string RootElementName = "RootElement";
    private const string DisplayElementName = "Display";
    /// <summary>
    /// Zooming in then out restores the size. Example: a width of 200 becomes 220, and 220 / 1.1
    /// gives 200 again.
    /// </summary>
    private const double ZoomFactor = 1.1; 
    private const double MinScale = 0.48;  
    private const double MedScale = 0.48;    
    private const double MaxScale = 0.58;

    /// <summary>
    /// Zoom bounds are fractions of the root element's rendered size. Example: a root of 1000×600
    /// gives a MaxScale cap of 580×348 and a MinScale floor of 480×288.
    /// </summary>
    private ZoomLevel actualZoomLevel;

    /// <summary>
    /// Handles the click event of the "Zoom In" button.
    /// Increases the size of the displayed elements by the <see cref="ZoomFactor"/> 
    /// if the current size is less than the <see cref="MaxScale"/>.
    /// </summary>
    /// <param name="sender">The button that triggered the event.</param>
    /// <param name="e">Event arguments.</param>
    private void ZoomIn(object sender, RoutedEventArgs e)
    {
        // These handlers expect a Button sender; any other sender reaches GetRootElement as null.
        var button = sender as Button;
        var rootElement = GetRootElement(button!);
        var displayElement = FindElementByName<Border>(DisplayElementName, rootElement);

        // Before layout ActualWidth and ActualHeight are 0, so both caps are 0 and no step is
        // taken.
        var maxWidth = rootElement.ActualWidth * MaxScale;
        var maxHeight = rootElement.ActualHeight * MaxScale;

        if (displayElement == null) return;
        var width = displayElement.ActualWidth;
        var height = displayElement.ActualHeight;

        // A step is taken while either side is still below its cap, so one step can go up to 10%
        // past it. Example: width 540 becomes 594 against a cap of 580.
        if (!(width < maxWidth) && !(height < maxHeight)) return;
        // This scales the explicit Width and Height, not the rendered size. It has a visible
        // effect only after a numeric size has been set, such as by SetZoom; an Auto (NaN) size
        // stays NaN.
        displayElement.Width *= ZoomFactor;
        displayElement.Height *= ZoomFactor;
    }

    /// <summary>
    /// Handles the click event of the "Zoom Out" button.
    /// Decreases the size of the displayed elements by the <see cref="ZoomFactor"/> 
    /// if the current size is greater than the <see cref="MinScale"/>.
    /// </summary>
    /// <param name="sender">The button that triggered the event.</param>
    /// <param name="e">Event arguments.</param>
    private void ZoomOut(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        var rootElement = GetRootElement(button!);
        var displayElement = FindElementByName<Border>(DisplayElementName, rootElement);

        var minWidth = rootElement.ActualWidth * MinScale;
        var minHeight = rootElement.ActualHeight * MinScale;

        if (displayElement == null) return;
        var width = displayElement.ActualWidth;
        var height = displayElement.ActualHeight;

        // Shrinks while either side is still above its floor, so one step can end up to about 9%
        // below it.
        if (!(width > minWidth) && !(height > minHeight)) return;
        displayElement.Width /= ZoomFactor;
        displayElement.Height /= ZoomFactor;
    }

    /// <summary>
    /// Recursively locates the root element of a given child element in the visual tree.
    /// The root is identified by a <see cref="FrameworkElement"/> whose Name equals "RootElement".
    /// </summary>
    /// <param name="child">Starting element from which to search upward in the visual tree.</param>
    /// <returns>
    /// The root <see cref="FrameworkElement"/>. If no parent named "RootElement" is found, 
    /// the method returns the topmost element reached.
    /// </returns>
    private FrameworkElement GetRootElement(FrameworkElement child)
    {
        // Recursion climbs one ancestor per call and stops at the first one named RootElement.
        // When no parent is returned, the current element becomes the root.
        var parent = child.FindParent<FrameworkElement>();

        if (parent == null)
            return child;

        return parent.Name == RootElementName ? parent : GetRootElement(parent);
    }

    /// <summary>
    /// Finds a <see cref="FrameworkElement"/> of type <typeparamref name="T"/> with a specific name
    /// inside a root element using MahApps <see cref="TreeHelper"/>.
    /// </summary>
    /// <typeparam name="T">Type of element to find, must derive from <see cref="FrameworkElement"/>.</typeparam>
    /// <param name="elementName">Name of the element to search for (e.g., "Display").</param>
    /// <param name="rootElement">Root element where to start the search.</param>
    /// <returns>Found element cast to <see cref="FrameworkElement"/>, or <c>null</c> if not found.</returns>
    private static FrameworkElement? FindElementByName<T>(string elementName, FrameworkElement rootElement)
        where T : FrameworkElement
    {
        // Returns null when no Border with that name lies under the root; every caller then does
        // nothing.
        return TreeHelper.FindChild<T>(rootElement, elementName) as FrameworkElement;
    }

    /// <summary>
    /// Sets the zoom level of the displayed elements to a predefined level.
    /// Adjusts the <see cref="FrameworkElement.Width"/> and <see cref="FrameworkElement.Height"/> 
    /// of the display element based on the specified <paramref name="zoomLevel"/>.
    /// </summary>
    /// <param name="zoomLevel">The desired zoom level (Minimum, Medium, Maximum).</param>
    /// <param name="sender">The button that triggered the event, used to locate the root element.</param>
    /// <param name="e">Event arguments from the triggering event.</param>
    private void SetZoom(ZoomLevel zoomLevel, object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        var rootElement = GetRootElement(button!);
        var displayElement = FindElementByName<Border>(DisplayElementName, rootElement);

        if (displayElement == null) return;
        // Any ZoomLevel value outside the three named ones falls back to MinScale.
        var scale = zoomLevel switch
        {
            ZoomLevel.Minimum => MinScale,
            ZoomLevel.Medium => MedScale,
            ZoomLevel.Maximum => MaxScale,
            _ => MinScale
        };

        // Width and height are scaled separately, so the display takes the root's aspect ratio.
        // Example: a root of 1000×600 at 0.48 gives 480×288.
        displayElement.Width = rootElement.ActualWidth * scale;
        displayElement.Height = rootElement.ActualHeight * scale;

    }

    private enum ZoomLevel
    {
        Minimum,
        Medium,
        Maximum
    }
}
