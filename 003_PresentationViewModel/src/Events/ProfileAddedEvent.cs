using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Message that a profile was added.
/// </summary>
public class ProfileAddedEvent(Profile profile)
{
    public Profile Profile { get; } = profile;
}
