/*
 * A window that shows a dialog view model and covers its parent window. CreatePopup copies the
 * parent's position and size and sets it as Owner. The constructor binds the view model and closes
 * the window when the view model raises OnCloseDialog. The popup is returned unshown, so the
 * caller decides how to show it.
 */
using Common.Logging;
using MahApps.Metro.Controls;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Interop;
using WpfScreenHelper;
using Screen = WpfScreenHelper.Screen;

namespace Presentation.WPF;

public partial class PopupWindow : Window
{
    #region Constructor
    public PopupWindow(DialogViewModel dialogViewModel)
    {
        InitializeComponent();
        DataContext = dialogViewModel;
        // The window closes itself when the view model asks, so the view model never needs a
        // reference to it.
        dialogViewModel.OnCloseDialog += DialogViewModel_OnCloseDialog;
    }
    #endregion

    private void DialogViewModel_OnCloseDialog()
    {
        Close();
    }

    /// <summary>
    /// Cria um popup <see cref="PopupWindow"/> que cobre toda identicamente a area do pai <paramref name="parentWindow"/> 
    /// </summary>
    /// <param name="dialogViewModel"></param>
    /// <param name="parentWindow">janela que sera coberta pelo popup</param>
    public static PopupWindow CreatePopup(DialogViewModel dialogViewModel, Window parentWindow)
    {
        double top = parentWindow.Top;
        double left = parentWindow.Left;
        // ActualHeight and ActualWidth are the rendered size, so the parent must already be laid
        // out for these to be meaningful.
        double height = parentWindow.ActualHeight;
        double width = parentWindow.ActualWidth;

        // A maximized window's Top and Left hold its restored position, so the screen bounds of
        // the monitor holding the parent are used instead. The height stays the parent's actual
        // height, and the width comes from the working area.
        if(parentWindow.WindowState is WindowState.Maximized)
        {
            var screen = Screen.FromHandle(new WindowInteropHelper(parentWindow).Handle);
            top = screen.Bounds.Top;
            left = screen.Bounds.Left;
            width = screen.WorkingArea.Width;
        }

        // Setting Owner keeps the popup above the parent and ties its lifetime to the parent.
        var popup = new PopupWindow(dialogViewModel)
        {
            Owner = parentWindow,
            Top = top,
            Left = left,
            Height = height,
            Width = width,
        };
        return popup;
    }
}
