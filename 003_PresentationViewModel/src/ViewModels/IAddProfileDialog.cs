/*
 * Shows and hides a dialog for adding a profile to a device.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IAddProfileDialog
{
    void Show(Device device);
    void Hide();
}
