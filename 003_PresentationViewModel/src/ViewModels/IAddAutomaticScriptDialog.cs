/*
 * Shows a dialog for adding an automatic script to a given device, and hides it.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IAddAutomaticScriptDialog
{
    void Show(Device device);
    void Hide();
}
