/*
 * Shows a dialog for editing an existing automatic script of a device, and hides it.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.ViewModels;

public interface IEditAutomaticScriptDialog
{
    void Show(Device device, AutomaticScript automaticScript);
    void Hide();
}
