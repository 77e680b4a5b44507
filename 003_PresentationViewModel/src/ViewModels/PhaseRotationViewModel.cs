/*
 * View model for a single test with no settings: reset and update ignore their input, and
 * conversion always returns the shared default model, so edits never reach it.
 */
using Domain.Models;
using Domain.Models.SingleTests;

namespace Presentation.ViewModel.ViewModels;

public class PhaseRotationViewModel : SingleTestViewModel<PhaseRotation>
{
    public PhaseRotationViewModel(string title, string iconFileName) : 
        base(title, iconFileName, "") { }

    /// <summary>
    /// Shown in place of settings, taken from the localized resources.
    /// </summary>
    public string Description => Languages.Resources.NoSettingsForThisSingleTest;
    
    public override void ResetProperties()
    {
    }

    public override PhaseRotation ToModel()
    {
        return PhaseRotation.Default;
    }

    public override void UpdateWith(PhaseRotation model)
    {
    }
}
