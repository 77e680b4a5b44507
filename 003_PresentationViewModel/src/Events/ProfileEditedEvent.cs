using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Message that a profile was edited.
/// </summary>
public class ProfileEditedEvent(Profile profile)
{
    public Profile Profile { get; } = profile;
}
