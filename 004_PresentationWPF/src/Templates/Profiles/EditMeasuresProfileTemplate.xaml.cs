/*
 * Clears keyboard focus on a vertical scroll when the focused element is a TextBox, or a ComboBox
 * whose drop-down is closed; other focused elements stay focused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.WPF.Templates.Profiles;

public partial class EditMeasuresProfileTemplate
{
    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer && e.VerticalChange != 0)
        {
            var focusedControl = Keyboard.FocusedElement;
            // A ComboBox with an open drop-down keeps focus; only a closed one is cleared below.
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
