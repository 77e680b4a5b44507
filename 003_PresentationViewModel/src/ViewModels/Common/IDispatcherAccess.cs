/*
 * Abstracts running an action through a UI dispatcher and requesting a UI refresh.
 */
namespace Presentation.ViewModel.ViewModels.Common;

public interface IDispatcherAccess
{
    void Invoke(Action action);
    void RefreshUI();
}
