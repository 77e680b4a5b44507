/*
 * Scroll handler for a ScrollViewer in a resource-dictionary template: on any vertical scroll it
 * clears keyboard focus from a focused TextBox or from a ComboBox whose drop-down is closed, while
 * an open drop-down keeps focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.WPF.Templates.AutomaticScripts.Steps
{
    public partial class EditAutomaticScriptStepTemplate : ResourceDictionary
    {
        private void ScrollViewer_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer && e.VerticalChange != 0)
            {
                IInputElement focusedControl = Keyboard.FocusedElement;

                if (focusedControl is TextBox)
                    Keyboard.ClearFocus();
                else if (focusedControl is ComboBox comboBox && comboBox.IsDropDownOpen == false)
                    Keyboard.ClearFocus();
            }
        }
   }
}
