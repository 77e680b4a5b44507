/*
 * Shows a dialog for editing a visual inspection in the context of a device.
 */
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.ViewModels;

public interface IEditVisualInspectionDialog
{
    void Show(Device device, VisualInspection visualInspection);
}
