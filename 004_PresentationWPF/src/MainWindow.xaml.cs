/*
 * Main window code-behind. Closing it shuts the application down, and moving it clears keyboard
 * focus.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;

namespace Presentation.WPF;

public partial class MainWindow : MetroWindow
{
    public MainWindow()
    {
        this.InitializeComponent();
    }


    #region Handlers


    #region Window

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // Shuts down the whole application, not just this window, so other open windows close with
        // it.
        Application.Current.Shutdown();
    }

    private void Window_LocationChanged(object sender, EventArgs e)
    {
        // Clearing focus on every move drops any active keyboard focus while the window is being
        // moved.
        Keyboard.ClearFocus();
    }

    #endregion

    #endregion
}
