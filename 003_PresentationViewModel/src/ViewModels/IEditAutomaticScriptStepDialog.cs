/*
 * Shows and hides a dialog for editing one existing script step at a given index, with the device
 * and a set of visual inspections passed in.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.ViewModels;

public interface IEditAutomaticScriptStepDialog
{
    void Show(AutomaticScriptStep step, int stepIndex, Device currentDevice, IEnumerable<VisualInspection> visualInspections);
    void Hide();
}
