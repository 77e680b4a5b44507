/*
 * Dialog view model behind IDeviceSettingsDialog. Calling Show passes this instance to the
 * user-interaction service as a popup. The Close command closes it again through the base
 * CloseDialog. The interaction service is required at construction and is kept for later Show
 * calls.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models;
using Presentation.ViewModel.ViewModels.Common;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels;

public class DeviceSettingsViewModelDialog : DialogViewModel, IDeviceSettingsDialog
{
    private IUserInteraction userInteraction;

    private ICommand _close;

    public DeviceSettingsViewModelDialog(IUserInteraction userInteraction)
    {
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
    }

    /// <summary>
    /// Explicit interface implementation, so Show is reachable only through an
    /// IDeviceSettingsDialog reference.
    /// </summary>
    void IDeviceSettingsDialog.Show(Device device)
    {
        userInteraction.ShowPopup(this);
    }

    public ICommand Close
    {
        get
        {
            // The command is created on first read and then reused, so bindings always get the
            // same instance.
            if (_close == null)
            {
                _close = new RelayCommand(CloseWindow);
            }

            return _close;
        }
    }

    private void CloseWindow()
    {
        CloseDialog();
    }
}
