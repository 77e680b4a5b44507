/*
 * Abstract base that wraps one entity and adds an IsSelected flag. Change notification is raised
 * only when the flag's value changes. Equality checks and ToString are passed on to the wrapped
 * entity.
 */
namespace Presentation.ViewModel.ViewModels.Common;

public abstract class SelectableData<T> : ViewModel
{
    #region Properties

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

    #endregion

    #region Methods

    protected T entityObject;

    public SelectableData(T item)
    {
        entityObject = item;
    }

    /// <summary>
    /// Throws NullReferenceException if the wrapped entity is null.
    /// </summary>
    public bool IsWrapping(T entityObject) => this.entityObject!.Equals(entityObject);

    public override string ToString() => entityObject!.ToString()!;

    #endregion
}
