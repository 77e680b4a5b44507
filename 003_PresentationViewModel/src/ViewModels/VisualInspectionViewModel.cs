/*
 * Wraps one domain visual inspection for list display; Name, Description and IsSelected raise
 * change notifications whenever their value actually changes.
 */
using Domain.Models.VisualInspections;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;

public class VisualInspectionViewModel : ViewModel
{
    public VisualInspectionViewModel(VisualInspection visualInspection)
    {
        this.VisualInspection = visualInspection;
        Id = visualInspection.Id.ToString();
        Name = visualInspection.Name;
        // An empty or null description is shown as the localized placeholder, so Description can
        // differ from the domain object's text.
        Description = string.IsNullOrEmpty(visualInspection.Description)
            ? Resources.DescriptionEmpty
            : visualInspection.Description;
    }

    /// <summary>
    /// Kept exactly as given; the Name and Description setters change only the display copies.
    /// </summary>
    public VisualInspection VisualInspection { get; }

    /// <summary>
    /// A string copy of the domain Id, taken at construction.
    /// </summary>
    public string Id { get; }

    private string _name;
    public string Name
    {
        get => _name;
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    private string _description;
    public string Description
    {
        get => _description;
        set
        {
            if (_description != value)
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
