/*
 * Shows the remote display dialog for a given device.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IRemoteDisplayDialog
{
    void Show(Device device);
}
