/*
 * Shows and hides a view for editing the steps of an automatic script, given its device and a set
 * of visual inspections.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.ViewModels;

public interface IEditAutomaticScriptStepsViewModel
{
    void Show(Device device, AutomaticScript automaticScript, IEnumerable<VisualInspection> visualInspections);
    void Hide();
}
