/*
 * Defines an attached property that moves a TextBox caret to the end of its current text when the
 * property is set to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Presentation.WPF
{
    public static class CaretHelper
    {
        public static readonly DependencyProperty MoveCaretToEndProperty =
            DependencyProperty.RegisterAttached("MoveCaretToEnd", typeof(bool), typeof(CaretHelper), new PropertyMetadata(false, OnMoveCaretToEndChanged));

        public static bool GetMoveCaretToEnd(UIElement element)
        {
            return (bool)element.GetValue(MoveCaretToEndProperty);
        }

        public static void SetMoveCaretToEnd(UIElement element, bool value)
        {
            element.SetValue(MoveCaretToEndProperty, value);
        }

        private static void OnMoveCaretToEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a change to true and only for a TextBox. Setting true again while it is
            // already true raises no change, and text added later is not followed.
            if (d is TextBox textBox && (bool)e.NewValue)
            {
                textBox.CaretIndex = textBox.Text.Length;
            }
        }
    }
}
