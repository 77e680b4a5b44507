/*
 * Reads and changes the UI language code held by an injected context. Changing it restarts the
 * whole application by launching its executable again and ending the current process.
 */
using Common.Logging;
using Domain.Application.Services.SoftwareSettings;
using System.IO;
using System.Windows;

namespace Presentation.WPF;

public class LanguageService
    : ILanguageService
{
    #region Fields

    private ILanguageServiceContext context;

    #endregion

    #region Constructors

    public LanguageService(ILanguageServiceContext context)
    {
        this.context = context;
    }

    #endregion

    #region ILanguageService

    public string GetCurrentLanguageCode()
    {
        return this.context.LanguageCode;
    }

    public void SetLanguage(string languageCode)
    {
        // The code is stored before Restart because nothing runs after Environment.Exit.
        this.context.LanguageCode = languageCode;
        Restart();
    }

    private void Restart() 
    {
        Log.Information("Restart the application", "");
        Log.DisposeOutputs();
        // Starts the executable whose path comes from the resource assembly's location with its
        // extension changed to .exe. The new process starts before the current one exits.
        System.Diagnostics.Process.Start(Path.ChangeExtension(Application.ResourceAssembly.Location, ".exe"));
        Environment.Exit(1);
    }

    #endregion
}
