namespace Presentation.ViewModel.Events;

/// <summary>
/// Carries only the name of the imported profile, not the profile itself.
/// </summary>
public class ProfileImportedEvent(string importedProfileName)
{
    public string ImportedProfileName { get; } = importedProfileName;
}
