/*
 * Loads the profile definitions from the device's /profilemanagement/profiles/ folder and parses
 * each file into a Profile that records its file name. It then orders them by the names listed in
 * /profilemanagement/profilelist.json. Visit runs these steps in sequence and stores the sorted
 * array that Profiles returns; reading Profiles before Visit throws.
 */
using Common.Logging;
using Domain.Models;
using Infrastructure.Connection;
using Infrastructure.Helpers;
using Infrastructure.Mappers.SettingsMapping;

namespace Infrastructure.Mappers;

internal class FindProfilesVisitor : ConnectionGatewayVisitorBase
{
    public IEnumerable<Profile> Profiles =>
        retrievedProfiles ?? throw new InvalidOperationException("Profiles have not been retrieved yet.");

    private IEnumerable<Profile>? retrievedProfiles;

    protected override void Visit()
    {
        var profileFiles = GetProfileFiles();
        var profiles = MapProfileFiles(profileFiles);
        var sortedProfiles = Sort(profiles);

        retrievedProfiles = sortedProfiles;
    }

    private IEnumerable<string> GetProfileFiles()
    {
        Log.Debug("Getting profile files from FTP server.");

        return Ftp.GetEntriesIn("/profilemanagement/profiles/");
    }

    private IEnumerable<Profile> MapProfileFiles(IEnumerable<string> profileFiles)
    {
        return profileFiles
               .Select(FileToProfile)
               .ToArray();
    }

    private Profile FileToProfile(string profileFilePath)
    {
        // Any mapping error is logged with the file's raw content on one line and rethrown, so one
        // bad file fails the whole list.
        try
        {
            Log.Debug($"Mapping profile file '{profileFilePath}'.");

            var mappedProfile = TryFileToProfile(profileFilePath);

            Log.Debug("Mapping completed successfully.");

            return mappedProfile;
        }
        catch (Exception)
        {
            string dumpContent = Ftp.ReadFileAsSingleLine(profileFilePath);

            Log.Critical($"Failed to map profile file '{profileFilePath}'. Content: '{dumpContent}'.");

            throw;
        }
    }

    private Profile TryFileToProfile(string filePath)
    {
        Log.Debug($"Mapping profile file {filePath}");

        var profileNode = Ftp.ParseJsonNode(filePath);

        var profile = profileNode.ParseProfile();

        // Only the file name, without its folder, is stored on the profile.
        profile.LowLevelFileName = Path.GetFileName(filePath);

        return profile;
    }

    private string[] GetProfilesInGlobalList()
    {
        Log.Debug("Getting profiles in global list");

        var node = Ftp.ParseJsonNode("/profilemanagement/profilelist.json");

        // The ! assumes the "Profile List" key exists; if it is absent, AsArray is called on null
        // and throws.
        var list = node[ "Profile List" ]!
            .AsArray();

        return JsonHelper
               .GetStrings(list);
    }

    private IEnumerable<Profile> Sort(IEnumerable<Profile> profiles)
    {
        return SortByPositionInGlobalList(profiles);
    }

    private IEnumerable<Profile> SortByPositionInGlobalList(IEnumerable<Profile> profiles)
    {
        Log.Debug("Sorting profiles by position in global list");

        var profilesInList = GetProfilesInGlobalList();

        // Array.IndexOf gives -1 for names missing from the list, so those come first; OrderBy is
        // stable, so ties keep file order. With list [A, B] and profiles B, C, A the result is C,
        // A, B.
        return profiles
               .OrderBy(p => Array.IndexOf(profilesInList, p.Name))
               .ToArray();
    }
}
