/*
 * Creates Profile objects named either by default or by a prefix plus an index.
 */
using Domain.Models;

namespace Domain.Helpers;

public class ProfileHelper
{
    public static Profile New(string name = "Profile 0", string description = "Lorem ipsum.")
    {
        return new Profile(name, description);
    }

    public static IEnumerable<Profile> NewOnes(string namePrefixe = "Profile", int count = 3)
    {
        // The array is filled at once, with the default description on every profile. A negative
        // count makes the array creation throw OverflowException.
        var profile = new Profile[count];
        for (int i = 0; i < count; i++)
        {
            profile[i] = New($"{namePrefixe} {i}");
        }
        return profile;
    }
}
