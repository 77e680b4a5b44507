// Stands in for MahApps.Metro's MetroWindow (MahApps.Metro.Controls), which is not served here.
// Only its use as a window base class is needed; it adds nothing to System.Windows.Window.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsPrefix("http://metro.mahapps.com/winfx/xaml/controls", "mah")]

namespace MahApps.Metro.Controls;

/// <summary>
/// A plain <see cref="Window"/> standing in for the MahApps window base class.
/// </summary>
public class MetroWindow : Window
{
}
