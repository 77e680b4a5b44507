/*
 * Base for a single test's view model: title, icon file and information are fixed at construction,
 * while subclasses reset their state and map it to and from TModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public abstract class SingleTestViewModel<TModel> : ViewModel, IModelMapper<TModel>
{
    public SingleTestViewModel(string title, string iconFileName, string information = "")
    {
        Title = title;
        this.iconFileName = iconFileName;
        Information = information;
    }

    public string Title { get; }
    /// <summary>
    /// Joined by plain string concatenation, with no separator added between folder and file name.
    /// </summary>
    public string Icon => IconsFolder + iconFileName;
    public string Information { get; }
    private string iconFileName;
    
    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void InitializeWith(Device device)
    {
    }

    public abstract void ResetProperties();

    public abstract void UpdateWith(TModel model);

    public abstract TModel ToModel();
}
