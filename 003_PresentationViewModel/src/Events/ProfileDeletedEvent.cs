using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Message that a profile was deleted.
/// </summary>
public class ProfileDeletedEvent(Profile profile)
{
    public Profile Profile { get; } = profile;
}
