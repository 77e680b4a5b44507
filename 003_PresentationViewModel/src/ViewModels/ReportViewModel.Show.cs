/*
 * Provides small helpers that route error and waiting dialogs through the user interaction
 * service. Show records a newly passed device and reloads history when a device change has flagged
 * it or when the view works on local history.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Humanizers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Presentation.ViewModel.Languages;
using Common.Logging;
using Presentation.ViewModel.Events;

namespace Presentation.ViewModel.ViewModels
{
    public partial class ReportViewModel
    {
        private void ShowErrorMessge(DomainException exception)
        {
            userInteraction.ShowErrorMessageDialog(exception);
        }

        private void ShowErrorMessge(string title, string message)
        {
            userInteraction.ShowErrorMessageDialog(title, message);
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// Any stops at the first element, so a long sequence is not fully enumerated.
        /// </summary>
        private bool IsNullOrEmpty<T>(IEnumerable<T>? sequence)
        {
            return sequence is null || !sequence.Any();
        }

        internal void Show(Device? device = null)
        {
            // A null argument keeps the device that was already chosen.
            SetCurrentDeviceIfRequired(device);
            OnPropertyChanged(nameof(IsLocalHistory));
            if (shouldReloadHistory || IsLocalHistory)
            {
                // Loading runs on a background thread, so the flag is cleared right after the load
                // starts, not after it finishes.
                LoadHistoryAsync();
                shouldReloadHistory = false;
            }
        }

        private void SetCurrentDeviceIfRequired(Device? device)
        {
            if (device is not null)
            {
                currentDevice = device;
            }
        }
    }
}
