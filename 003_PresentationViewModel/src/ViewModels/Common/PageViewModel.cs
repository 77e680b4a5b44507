/*
 * Holds a page's fixed title and information text, a change-notifying description, and an icon
 * path built from IconsFolder plus a file name.
 */
namespace Presentation.ViewModel.ViewModels.Common;

public class PageViewModel : ViewModel
{
    #region Properties

    public string Title { get; }

    private string? _description;
    public string? Description
    {
        get => _description;
        // Notification is raised only when the value differs, and the constructor also sets the
        // description through this setter.
        set
        {
            if (_description != value)
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }

    private string? iconFileName;
    /// <summary>
    /// Built on every read; a null file name leaves just IconsFolder.
    /// </summary>
    public string? Icon => IconsFolder + iconFileName;

    public virtual bool IsShown { get; set; }

    public string? Information { get; }

    #endregion

    #region Methods

    public PageViewModel(string title, string? description, string? iconFileName, string? information = "")
    {
        Title = title;
        Description = description;
        this.iconFileName = iconFileName;
        Information = information;
    }

    #endregion
}
