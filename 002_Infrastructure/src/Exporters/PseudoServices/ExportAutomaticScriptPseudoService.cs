/*
 * Exports an automatic script from a connected device into an archive file. An
 * ExportAutomaticScriptVisitor, run through ConnectionGateway.Accept, writes the script to a local
 * folder and reports that folder's path. The parent directory of that folder is then archived to
 * the requested path, and the exported folder is deleted. Any failure is logged with user
 * notification and rethrown as InfrastructureException.
 */
using System;
using System.IO;
using Common.Archivers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;

using Domain.Application.Services;

using Infrastructure.Connection;
using Infrastructure.Exporters.PseudoServices;

namespace Infrastructure.Exporters.PseudoServices
{
    public class ExportAutomaticScriptPseudoService : IExportService<AutomaticScript>
    {
        #region Constructors
        public ExportAutomaticScriptPseudoService(IArchiver archiver, ConnectionGateway connectionGateway)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The steps must run in this order: export, archive, then delete. If deleting the local
        /// folder fails after archiving succeeded, the archive file already exists but Export still
        /// throws.
        /// </summary>
        public void Export(AutomaticScript automaticScript, Device device, string archiveFilePath)
        {
            try
            {
                Log.Debug("Trying to export automatic script...");

                var exportFilePath = GetExportFolderPath(automaticScript, device);
                ArchiveExportFile(exportFilePath, archiveFilePath);

                DeleteLocalFile(exportFilePath);

                Log.Information("Automatic script exported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during automatic script export";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during automatic script export";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        private string GetExportFolderPath(AutomaticScript automaticScript, Device device)
        {
            var exportFilePath = ExportAutomaticScriptToLocal(automaticScript, device);
            Log.Trace($"Local export file path: {exportFilePath}");
            return exportFilePath;
        }

        /// <summary>
        /// Accept hands the device's FTP and TCP gateways to the visitor. The folder path is read
        /// from the visitor only after Accept returns.
        /// </summary>
        private string ExportAutomaticScriptToLocal(AutomaticScript profile, Device device)
        {
            var visitor = new ExportAutomaticScriptVisitor(profile);
            connectionGateway.Accept(visitor, device);
            var path = visitor.ExportedAutomaticScriptFolderPath;
            return path;
        }

        private void ArchiveExportFile(string exportFilePath, string archiveFilePath)
        {
            Log.Trace($"Archiving export file to {archiveFilePath}");
            // The archive is built from the parent of the exported folder. For example, an export
            // at temp/X/Script archives temp/X.
            var directoryPath = Path.GetDirectoryName(exportFilePath);
            archiver.CreateFormDirectory(directoryPath, archiveFilePath);
            Log.Trace($"Export file archived successfully");
        }

        /// <summary>
        /// Deletion is recursive, so everything under the exported folder is removed. A path that
        /// no longer exists is ignored.
        /// </summary>
        private void DeleteLocalFile(string exportDirectoryPath)
        {
            if (Directory.Exists(exportDirectoryPath))
            {
                Directory.Delete(exportDirectoryPath, true);
            }
        }
        #endregion

        #region Private Fields
        readonly IArchiver archiver;
        readonly ConnectionGateway connectionGateway;
        #endregion
    }
}
