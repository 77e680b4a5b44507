/*
 * Shows a dialog for creating a new visual inspection for a given device.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface INewVisualInspectionDialog
{
    void Show(Device device);
}
