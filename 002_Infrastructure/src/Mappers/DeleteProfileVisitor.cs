/*
 * Removes a profile from the device. It parses the profile list JSON over FTP and removes the
 * profile's name from the "Profile List" array. It then uploads the document back, deletes the
 * profile's own file, and tells the device over TCP to update its profiles.
 */
using Infrastructure.Connection;
using Infrastructure.Helpers;
using Domain.Models;
using System.IO;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers;

class DeleteProfileVisitor : ConnectionGatewayVisitorBase
{
    readonly Profile profile;

    public DeleteProfileVisitor(Profile profile)
    {
        this.profile = profile ?? throw new ArgumentNullException(nameof(profile));
    }
    protected override void Visit()
    {
        JsonArray nameOfProfilesNode = GetProfileListNode();
        JsonHelper.RemoveByValue(nameOfProfilesNode, profile.Name);
        // Uploading Root rather than the array writes the whole document back, so any other
        // properties in the list file are kept.
        Ftp!.UploadJsonNode(nameOfProfilesNode.Root, "/profilemanagement/profilelist.json");

        var profileToDeletePath = Path.Combine("/profilemanagement/profiles/", profile.LowLevelFileName);
        Ftp!.DeleteFile(profileToDeletePath);
        Tcp!.UpdateProfiles();
    }

    private JsonArray GetProfileListNode()
    {
        var jsonRootNode = Ftp!.ParseJsonNode("/profilemanagement/profilelist.json");
        return jsonRootNode["Profile List"]!.AsArray();
    }
}
