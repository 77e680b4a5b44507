/*
 * Base for view models: raises PropertyChanged, taking the caller's member name when none is
 * given, and builds icon pack URIs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModel.ViewModels;

public abstract class ViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    public const string ImagesFolder = "pack://application:,,,/Themes/Images/";
    public const string IconsFolder = "pack://application:,,,/Themes/Icons/";

    public virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Plain concatenation: "edit.png" becomes IconsFolder + "edit.png", with no separator or check
    /// added.
    /// </summary>
    public static string GetIcon(string iconName)
    {
        return IconsFolder + iconName;
    }
}
