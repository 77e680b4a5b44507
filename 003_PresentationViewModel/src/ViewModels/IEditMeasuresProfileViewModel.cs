using Common;
using Domain.Models;
using Domain.Models.SingleTests;

namespace Presentation.ViewModel.ViewModels;

/// <summary>
/// Interface for a viewmodel showing profile in an editable page.
/// The user can change the name of the profile and enable / disable the single tests in this profile.
/// This interface does not save the profile, so the client must do this.</summary>
public interface IEditMeasuresProfileViewModel
{
    /// <summary>
    /// Shows the page.</summary>
    /// <param name="device"> Used to determin which single tests to show, depending on the device type.</param>
    /// <param name="profile"> The profile shown in the page.</param>
    /// <param name="selectedSingleTest"> If set, this single test will be auto selected.</param>
    void Show(Device device, ProfileViewModel profile, SingleTestType selectedSingleTest = SingleTestType.ContinuitySocket);

    /// <summary>
    /// Hiding is what stores the selected single test, so read GetSelectedSingleTest after Hide.
    /// Show's parameter defaults to ContinuitySocket, so a reopen that should restore the stored test
    /// must pass it explicitly.
    /// </summary>
    void Hide();

    /// <summary>
    /// Gets the saved single test if set before hiding the window. This allows user to reopen the page afterwards with the same test selected as before.</summary>
    /// <returns>The selected single test if any, otherwise none.</returns>
    Maybe<SingleTestType> GetSelectedSingleTest();
}
