/*
 * Imports a profile from a local JSON file into a device through IProfileService. The file's
 * existence is checked at construction. Visit parses the file, renames the profile against the
 * device's existing profile names, saves it and records the final name, turning any failure into
 * InfrastructureException.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Infrastructure.Mappers.SettingsMapping;
using Domain.Exceptions;
using Domain.Application.Services;
using Domain.Models;
using Common.Helpers;
using System.Text.Json.Nodes;
using Common.Logging;

namespace Infrastructure.Importers;

internal class ImportProfileVisitor : ConnectionGatewayVisitorBase
{
    private readonly string filePath;
    private readonly Device device;
    private readonly IProfileService profileService;
    private string? importedProfileName;
    public string? ImportedProfileName => importedProfileName;

    public ImportProfileVisitor(string filePath, Device device, IProfileService profileService)
    {
        this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        this.device = device ?? throw new ArgumentNullException(nameof(device));
        this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
        // The check runs in the constructor, so a missing file throws FileNotFoundException
        // directly, not from Visit.
        ValidateFilePath(filePath);
    }

    private static void ValidateFilePath(string filePath)
    {
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException("Profile file not found at " + filePath);
        }
    }

    protected override void Visit()
    {
        try
        {
            Log.Debug("Trying to import profile...");
            TryVisit();
            Log.Debug("Profile imported successfully.");
        }
        catch (Exception e)
        {
            // Unlike the automatic script importer, this wraps domain exceptions too.
            throw new InfrastructureException("Failed to import profile from " + filePath, e);
        }
    }

    private void TryVisit()
    {
        Profile profile = FileToProfile(filePath);

        RenameIfNecessary(profile);

        profileService.Save(profile, device);
        // Assigned after Save returns, so ImportedProfileName stays null if parsing, renaming or
        // saving fails.
        importedProfileName = profile.Name;
    }

    private Profile FileToProfile(string filePath)
    {
        Log.Trace("Parsing profile file from " + filePath);
        string fileContent = File.ReadAllText(filePath);
        // Malformed JSON makes Parse throw JsonException, which Visit then wraps.
        JsonNode profileJson = JsonNode.Parse(fileContent);
        Profile profile = profileJson.ParseProfile();

        Log.Trace("Profile parsed: " + profile.Name);
        return profile;
    }

    private void RenameIfNecessary(Profile profile)
    {
        Log.Trace("Checking if profile name '" + profile.Name + "' already exists");
        IEnumerable<string> profileNames = GetProfileNames();

        // The parsed name is overwritten with the generator's result for the device's current
        // profile names, and that result is the name saved and reported.
        profile.Name = IncrementalNameGenerator.GenerateNextAvailableName(profile.Name, profileNames);
    }

    private IEnumerable<string> GetProfileNames()
    {
        Log.Debug("Getting profile names");
        IEnumerable<Profile> profiles = profileService.GetAll(device);
        return profiles.Select(p => p.Name);
    }
}
