/*
 * Event carrying the new menu's view model info, and it refuses null when constructed.
 */
using Presentation.ViewModel.ViewModels;

namespace Presentation.ViewModel.Events;

public class MenuChangedEvent(ViewModelInfo viewModelInfo)
{
    public ViewModelInfo ViewModelInfo { get; } = viewModelInfo ?? throw new ArgumentNullException(nameof(viewModelInfo));
}
