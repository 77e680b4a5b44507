/*
 * Contract that supplies a default set of profile preferences.
 */
using Domain.Models;

namespace Domain.Application.Providers;

public interface IProfilePreferencesProvider
{
    ProfilePreferences GetDefaultPreferences();
}
