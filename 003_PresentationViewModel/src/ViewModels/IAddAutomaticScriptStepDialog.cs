/*
 * Shows a dialog for adding a script step at an index, given the device and visual inspections.
 */
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.ViewModels;

public interface IAddAutomaticScriptStepDialog
{
    void Show(int stepIndex, Device currentDevice, IEnumerable<VisualInspection> visualInspections);
    void Hide();
}
