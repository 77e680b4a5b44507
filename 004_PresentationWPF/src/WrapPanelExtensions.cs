/*
 * Two boolean attached properties, IsFirstInRow and IsLastInRow, both false by default, mark an
 * element's place in a wrapped row. Nothing here computes them: the code that arranges the
 * elements must set them, and styles can then react to them.
 */
using System.Windows;

namespace Presentation.WPF
{
    public static class WrapPanelExtensions
    {
        public static readonly DependencyProperty IsLastInRowProperty =
            DependencyProperty.RegisterAttached("IsLastInRow", typeof(bool), typeof(WrapPanelExtensions), new PropertyMetadata(false));

        public static void SetIsLastInRow(UIElement element, bool value)
        {
            element.SetValue(IsLastInRowProperty, value);
        }

        public static bool GetIsLastInRow(UIElement element)
        {
            return (bool)element.GetValue(IsLastInRowProperty);
        }

        /// <summary>
        /// Registered separately from IsLastInRow, so an element that is alone in its row can carry
        /// both flags.
        /// </summary>
        public static readonly DependencyProperty IsFirstInRowProperty =
        DependencyProperty.RegisterAttached("IsFirstInRow", typeof(bool), typeof(WrapPanelExtensions), new PropertyMetadata(false));

        public static void SetIsFirstInRow(UIElement element, bool value)
        {
            element.SetValue(IsFirstInRowProperty, value);
        }

        public static bool GetIsFirstInRow(UIElement element)
        {
            return (bool)element.GetValue(IsFirstInRowProperty);
        }
    }
}
