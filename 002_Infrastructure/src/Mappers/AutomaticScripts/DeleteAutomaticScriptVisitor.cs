/*
 * Deletes an automatic script by removing, over FTP, the whole directory that holds its file, then
 * calls Tcp.UpdateAutomaticScripts.
 */
using Common.Logging;
using Domain.Models.AutomaticScripts;
using Infrastructure.Connection;

namespace Infrastructure.Mappers.AutomaticScripts;

internal class DeleteAutomaticScriptVisitor(AutomaticScript script)
    : ConnectionGatewayVisitorBase
{
    private readonly AutomaticScript script = script ?? throw new ArgumentNullException(nameof(script));

    protected override void Visit()
    {
        Log.Debug($"Deleting automatic script {script.Name}");
        var scriptDirectoryPath = GetScriptDirectoryPath();
        Ftp.DeleteDirectory(scriptDirectoryPath);
        Tcp.UpdateAutomaticScripts();
        Log.Information($"Automatic script {script.Name} deleted successfully");
    }

    /// <summary>
    /// The script's directory is the parent of LowLevelFilePath, e.g. Sequence3 for
    /// .../Sequence3/SQD_003.json.
    /// </summary>
    private string GetScriptDirectoryPath()
        => Path.GetDirectoryName(script.LowLevelFilePath)!;
}
