/*
 * Describes a menu entry. It holds a name and two icon file names that are returned as paths
 * inside the icons folder. Its enabled and selected flags raise PropertyChanged only when the
 * value actually changes.
 */
using CommunityToolkit.Mvvm.Input;

namespace Presentation.ViewModel.ViewModels;

public class ViewModelInfo : ViewModel
{
    private string? icon;
    private string? isSelectedicon;
    private bool _isEnabled;
    private bool _isSelected;

    /// <summary>
    /// Icons default to empty strings. IsEnabled goes through its setter, which notifies only if
    /// the value differs from false.
    /// </summary>
    public ViewModelInfo(string name, string? icon = "", string? isSelectedicon = "", bool isEnabled = true)
    {
        Name = name;
        this.icon = icon;
        this.isSelectedicon = isSelectedicon;
        IsEnabled = isEnabled;
    }

    public string Name { get; private set; }

    public string? Icon
    {
        get
        {
            // Concatenating a null or empty name yields just the folder path.
            return IconsFolder + icon;
        }
    }

    public string? IsSelectedIcon
    {
        get
        {
            return IconsFolder + isSelectedicon;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
        set
        {
            // An assignment that repeats the current value raises no notification.
            if (_isEnabled != value)
            {
                _isEnabled = value;
                OnPropertyChanged();
            }
        }
    }

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
