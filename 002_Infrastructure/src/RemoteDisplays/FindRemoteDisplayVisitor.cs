/*
 * Looks in the device's /remote/ FTP folder for entries ending in StreamReady.json and Stream.jpg,
 * taking the first match for each. Only when both are found does it read the image bytes and store
 * them as Base64 in RemoteDisplayImageInBase64.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;

namespace Infrastructure.RemoteDisplays;

class FindRemoteDisplayVisitor : ConnectionGatewayVisitorBase
{
    private string? remoteDisplayImageInBase64;

    public string? RemoteDisplayImageInBase64
    {
        get => remoteDisplayImageInBase64;
    }

    protected override void Visit()
    {
        var files = Ftp!.GetEntriesIn("/remote/");
        var streamReadyPath = GetStreamReadyFilePath(files);
        var streamFilePath = GetStreamFile(files);

        // If either entry is missing, the stored image is left unchanged. The property then still
        // holds the last image read, or null before the first one.
        if (!string.IsNullOrEmpty(streamReadyPath) && !string.IsNullOrEmpty(streamFilePath))
            PrepareRemoteScreenInBase64(streamFilePath);
    }

    private void PrepareRemoteScreenInBase64(string streamFilePath)
    {
        byte[] streamFileBytes = Ftp!.ReadAllBytes(streamFilePath);
        remoteDisplayImageInBase64 = Convert.ToBase64String(streamFileBytes);
    }

    private string? GetStreamReadyFilePath(IEnumerable<string> allFiles)
    {
        var selectedPath = allFiles.FirstOrDefault(f => f.EndsWith("StreamReady.json"));
        return selectedPath;
    }

    private string? GetStreamFile(IEnumerable<string> allFiles)
        => allFiles.FirstOrDefault(f => f.EndsWith("Stream.jpg"));
}
