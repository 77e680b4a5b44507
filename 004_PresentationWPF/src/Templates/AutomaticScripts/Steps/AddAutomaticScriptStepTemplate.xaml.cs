/*
 * Clears keyboard focus when a ScrollViewer scrolls vertically while a TextBox, or a ComboBox with
 * its drop-down closed, holds focus; any other focused element keeps it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.WPF.Templates.AutomaticScripts.Steps;

public partial class AddAutomaticScriptStepTemplate
{
    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // A zero vertical change, such as a horizontal-only scroll, leaves focus untouched.
        if (sender is ScrollViewer && e.VerticalChange != 0)
        {
            var focusedControl = Keyboard.FocusedElement;
            if (focusedControl is TextBox)
            {
                Keyboard.ClearFocus();
            }
            else if (focusedControl is ComboBox comboBox &&
                     !comboBox.IsDropDownOpen)
            {
                Keyboard.ClearFocus();
            }
        }
    }
}
