/*
 * Code-behind for a theme resource dictionary: a header mouse-down handler toggles the nearest
 * enclosing Expander, found by walking up the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.WPF.Themes.Valretor
{
    public partial class MTT2_Style : ResourceDictionary
    {
        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expander expander = FindParent<Expander>(sender as DependencyObject);

            if (expander != null)
            {
                expander.IsExpanded = !expander.IsExpanded;
            }
        }

        /// <summary>
        /// Starts at the child's parent, so the child itself is never matched; returns null when no
        /// ancestor of type T exists.
        /// </summary>
        T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(child); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T)
                {
                    return (T)parent;
                }
            }

            return default;
        }
    }
}
