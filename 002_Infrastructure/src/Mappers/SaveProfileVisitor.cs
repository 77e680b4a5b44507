/*
 * Saves a profile onto a connected device through the gateway's FTP and TCP channels. Visit runs
 * three steps in a fixed order. First it updates the remote profilelist.json: for a new profile it
 * appends the name and uploads a template file, and for an existing one it swaps in a changed
 * name. Next it downloads the profile's own JSON file, overwrites its name, description,
 * preferences and settings, and uploads it back. Last, it asks the device over TCP to apply the
 * changes. A profile counts as new while its LowLevelFileName is null, and reserving a file name
 * sets that property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Common.Helpers;
using Domain.Models;
using Infrastructure.Helpers;
using Infrastructure.Mappers.SettingsMapping;
using Common.Logging;
using Infrastructure.Connection;

namespace Infrastructure.Mappers;

/// <summary>
/// As part of the open/save visitor suite, this visitor visits the connection gateway to save the profile.
/// </summary>
internal class SaveProfileVisitor : ConnectionGatewayVisitorBase
{
    /// <summary>
    /// The profile being saved; its LowLevelFileName tells new from existing and is written when a
    /// file name is reserved or found.
    /// </summary>
    private readonly Profile profile;

    public SaveProfileVisitor(Profile profile)
    {
        this.profile = profile ?? throw new ArgumentNullException(nameof(profile));
    }

    protected override void Visit()
    {
        // The list step must come first. For a rename it reads the old name from the profile file,
        // which UpdateProfileFile then overwrites. For a new profile it uploads the template that
        // UpdateProfileFile downloads and fills.
        AddOrUpdateInProfileList();
        UpdateProfileFile();
        ApplyChanges();
    }

    private void AddOrUpdateInProfileList()
    {
        if (IsNewProfile())
        {
            Log.Debug($"New profile '{profile.Name}' will be created");
            AddProfileIntoProfileList();
            AddDefaultProfileFile();
        }
        else
        {
            Log.Debug($"Updating profile '{profile.Name}' (path: {profile.LowLevelFileName})");
            UpdateProfileInProfileList();
        }
    }

    private void ApplyChanges()
    {
        Log.Information("Applying and saving all profile changes");
        // Sent after both uploads so the device acts on the updated list and profile file
        // together.
        Tcp.UpdateProfiles();
    }

    private bool IsNewProfile()
    {
        // GetAProfileFilePath assigns the file name, so once AddOrUpdateInProfileList has run this
        // returns false for the same instance.
        return profile.LowLevelFileName == null;
    }

    private void AddProfileIntoProfileList()
    {
        Log.Debug("Adding a new profile into the profile list");

        var profileListNode = GetProfileListNode();
        profileListNode.Add(profile.Name);
        // The array is a child of the parsed document, so the whole document is uploaded through
        // Root, rewriting profilelist.json with the new entry in place.
        Ftp.UploadJsonNode(profileListNode.Root, @"/profilemanagement/profilelist.json");
    }

    private void AddDefaultProfileFile()
    {
        Log.Debug("Adding the default profile file");

        var newProfileFilePath = GetAProfileFilePath();
        // The template ships beside the application under Mappers and must already hold the
        // "Profile Settings" section with its "Setup" object and every section UpdateSettings
        // indexes, or the later fill fails on a null node.
        var defaultProfilePath = Path.Combine(AppContext.BaseDirectory, "Mappers", "profile_template.json");
        
        Log.Debug($"The profile file will be named '{newProfileFilePath}'");
        Ftp.UploadFile(defaultProfilePath, newProfileFilePath);
    }
    
    /// <summary>
    /// Returns and reserves a file path to assign a new profile a unique file name.
    /// </summary>
    private string GetAProfileFilePath()
    {
        // Every entry in the directory is numbered, whatever its name, since no prefix filter is
        // applied here.
        var profileFiles = Ftp.GetEntriesIn("/profilemanagement/profiles/");
        
        var newProfileNumber = GetFreeProfileNumber(profileFiles);
        // The number is padded to at least three digits, e.g. 5 gives PROF_005.json and 1000 gives
        // PROF_1000.json.
        var newProfileFileName = $"PROF_{newProfileNumber:000}.json";

        // Reserving happens here as a side effect: the bare file name on the profile makes
        // IsNewProfile false and lets GetProfileFilePath build the path without searching.
        profile.LowLevelFileName = newProfileFileName;
        
        return Path.Combine("/profilemanagement/profiles/", newProfileFileName);
    }

    /// <summary>
    /// Takes the highest existing number plus one, e.g. PROF_001 and PROF_004 give 5, so gaps are
    /// never reused. An empty directory gives 1.
    /// </summary>
    private int GetFreeProfileNumber(IEnumerable<string> profileFiles)
    {
        return profileFiles.Select(ExtractProfileNumber).DefaultIfEmpty(0).Max() + 1;
    }

    private int ExtractProfileNumber(string filePath)
    {
        // The number is the digit run after an underscore and before "json", e.g.
        // "/profilemanagement/profiles/PROF_004.json" gives "004", which ToInt turns into 4; the
        // unescaped dot matches any character.
        var strNumber = Regex.Match(filePath, @"_(\d+).json").Groups[1].Value;
        return strNumber.ToInt();
    }

    private void UpdateProfileInProfileList()
    {
        var profileListNode = GetProfileListNode();

        // An existing profile whose current name is missing from the list is treated as renamed;
        // if the name is present, the list file is not uploaded again.
        if (profileListNode.DoesNotContainValue(profile.Name))
        {
            Log.Debug($"Profile name was changed to '{profile.Name}'");
            UpdateProfileName(profileListNode);
        }
    }
    
    private void UpdateProfileName(JsonArray profileListNode)
    {
        Log.Debug($"Updating the profile list file with the new profile's name '{profile.Name}'");
        
        // The old name comes from the profile file on the device, which still holds the previous
        // name because UpdateProfileFile runs only after this step.
        var oldName = GetProfileOldName();
        profileListNode.ReplaceValue(oldName, profile.Name);
        Ftp.UploadJsonNode(profileListNode.Root, @"/profilemanagement/profilelist.json");

        Log.Debug($"Profile's name '{oldName}' replaced by '{profile.Name}' successfully in the profile list file");
    }

    private string GetProfileOldName()
    {
        Log.Debug("Trying to get the old profile name");
        return GetProfileFile().profileNode["Profile Name"].ToString();
    }

    private JsonArray GetProfileListNode()
    {
        var profileListNode = Ftp.ParseJsonNode(@"/profilemanagement/profilelist.json");
        // The list file must have a top-level "Profile List" array of profile names.
        return profileListNode["Profile List"].AsArray();
    }

    private void UpdateProfileFile()
    {
        // For a new profile this downloads the template just uploaded, so the saved file keeps the
        // template's structure with this profile's values written over it.
        var (profileFilePath, profileNode) = GetProfileFile();

        UpdateNameAndDescription(profileNode);
        UpdatePreferences(profileNode);
        UpdateSettings(profileNode);

        // The file is rewritten in full at the same path it was read from.
        Ftp.UploadJsonNode(profileNode, profileFilePath);
    }

    private (string profileFilePath, JsonNode profileNode) GetProfileFile()
    {
        var profileFilePath = GetProfileFilePath();
        var profile = GetProfileNodeFrom(profileFilePath);
        return (profileFilePath, profile);
    }

    private string GetProfileFilePath()
    {
        // An existing or newly reserved profile already has its file name, so no remote search is
        // needed.
        if (profile.LowLevelFileName != null)
            return Path.Combine(@"/profilemanagement/profiles/", profile.LowLevelFileName);

        var profileFilePath = LookForProfileFilePath();
        var filename = Path.GetFileName(profileFilePath);
        // The found name is cached on the profile, so later calls in the same visit take the
        // direct path above.
        profile.LowLevelFileName = filename;

        return profileFilePath;
    }

    private JsonNode GetProfileNodeFrom(string filePath)
    {
        Log.Debug($"Reading json file '{filePath}'");
        return Ftp.ParseJsonNode(filePath);
    }

    private string LookForProfileFilePath()
    {
        Log.Debug($"Looking for profile file path of the profile '{profile.Name}'");
        var profileFilesPaths = Ftp.GetEntriesIn("/profilemanagement/profiles/");

        // Each file is downloaded and parsed in turn until its "Profile Name" equals the profile's
        // name; if several match, the first one listed wins.
        foreach (var filePath in profileFilesPaths)
        {
            var profile = Ftp.ParseJsonNode(filePath);

            if (profile.AsObject()["Profile Name"].ToString() == this.profile.Name)
                return filePath;
        }

        throw InvalidOperation();
    }

    private InvalidOperationException InvalidOperation()
    {
        return new InvalidOperationException(
            $"Profile file not found for '{profile.Name}', " +
            $"But it's supposed to be existing at this stage. {Environment.NewLine}" +
            $"This might be due to insufficient delay before the creation of the new profile file by the server.");
    }

    private void UpdateNameAndDescription(JsonNode rootNode)
    {
        rootNode["Profile Name"] = profile.Name;
        rootNode["Profile Description"] = profile.Description;
    }

    private void UpdateSettings(JsonNode rootNode)
    {
        Log.Debug("Filling in profile settings");
        
        // Some sections receive more than one profile part, written into the same section node in
        // this order: Continuity gets the external and socket parts, and Leakage gets five parts.
        var settings = rootNode["Profile Settings"].AsObject();
        Log.Debug("Filling in Continuity");
        settings["Continuity"].FillWith(profile.ContinuityExternal);
        settings["Continuity"].FillWith(profile.ContinuitySocket);
        Log.Debug("Filling in Insulation");
        settings["Insulation"].FillWith(profile.InsulationExternal);
        settings["Insulation"].FillWith(profile.InsulationSocket);
        Log.Debug("Filling in Dielectric");
        settings["Dielectric Single Voltage"].FillWith(profile.DielectricSingleVoltage);
        settings["Dielectric Ramp"].FillWith(profile.DielectricRamp);
        Log.Debug("Filling in RCD");
        settings["RCD No Trip"].FillWith(profile.RCDNoTrip);
        settings["RCD Pulse"].FillWith(profile.RCDPulse);
        settings["RCD Ramp"].FillWith(profile.RCDRamp);
        Log.Debug("Filling in Loop Impedance");
        settings["Loop Impedance"].FillWith(profile.LoopImpedance);
        Log.Debug("Filling in Loop Impedance");
        settings["Line Impedance"].FillWith(profile.LineImpedance);
        Log.Debug("Filling in Power");
        settings["Power"].FillWith(profile.PowerSocket); 
        settings["Power"].FillWith(profile.PowerClamp); 
        Log.Debug("Filling in Power and Leakage");
        settings["Power and Leakage"].FillWith(profile.PowerAndLeakage);
        Log.Debug("Filling in Touch Leakage");
        settings["Touch Leakage"].FillWith(profile.TouchLeakageSocket); 
        settings["Touch Leakage"].FillWith(profile.TouchLeakageTripod); 
        Log.Debug("Filling in Leakage Direct");
        settings["Leakage"].FillWith(profile.LeakageDirectSocket); 
        settings["Leakage"].FillWith(profile.LeakageDirectClamp); 
        Log.Debug("Filling in Leakage Differential");
        settings["Leakage"].FillWith(profile.LeakageDifferentialSocket); 
        settings["Leakage"].FillWith(profile.LeakageDifferentialClamp); 
        Log.Debug("Filling in Leakage Substitution");
        settings["Leakage"].FillWith(profile.LeakageSubstitution); 
        Log.Debug("Filling in Discharge");
        settings["Discharge"].FillWith(profile.DischargeSocket); 
        settings["Discharge"].FillWith(profile.DischargeTripod); 
    }

    private void UpdatePreferences(JsonNode rootNode)
    {
        // Preferences live in the "Setup" object nested inside "Profile Settings", not at the top
        // level of the file.
        var preferences = rootNode["Profile Settings"]["Setup"].AsObject();
        preferences.FillWith(profile.Preferences);
    }
}
