/*
 * In-memory profile store seeded with two profiles; each call sleeps one second, ignores the
 * device, and reads or changes one shared list.
 */
using Domain.Models;

namespace Domain.Application.Services.Fakes;

internal class FakeProfileService : IProfileService
{
    private readonly List<Profile> profiles =
    [ 
        new Profile("Jordan", "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem." ),
        new Profile("Sam", "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem." )
    ];

    public IEnumerable<Profile> GetAll(Device device)
    {
        Thread.Sleep(1000);
        // Returns the live list, so a later Save or Delete while it is still being enumerated
        // makes the enumeration throw.
        return profiles;
    }

    public void Save(Profile profile, Device device)
    {
        Thread.Sleep(1000);
        profiles.Add(profile);
    }

    public void Delete(Profile profile, Device device)
    {
        Thread.Sleep(1000);
        // When no matching profile is found, Remove leaves the list unchanged and its false result
        // is discarded.
        profiles.Remove(profile);
    }
}
