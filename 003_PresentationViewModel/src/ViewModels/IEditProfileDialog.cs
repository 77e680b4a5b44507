/*
 * Shows a dialog for editing a device's profile, and hides it again.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IEditProfileDialog
{
    void Show(Device device, Profile profile);
    void Hide();
}
