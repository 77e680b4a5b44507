/*
 * Starts the WPF application: after a fixed pause it loads and validates appsettings.json, applies
 * the configured culture, hooks AppDomain unhandled exceptions, asks CompositionRoot for the main
 * window, logs the version and shows the window. Unhandled exceptions are logged first and then
 * shown in a modal window on the UI thread, which reuses the stored settings and main window.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading;
using System.Windows;
using Presentation.WPF.Config;
using Presentation.ViewModel.ViewModels;
using Common.Logging;
using Presentation.WPF.Dialogs;
using Microsoft.Extensions.Configuration;
using Presentation.WPF.DependencyInjection;

namespace Presentation.WPF
{
    public partial class App
    {
        private ApplicationConfiguration applicationConfiguration;
        private Window mainWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before base.OnStartup, so startup is blocked for 2000 ms before any other work.
            SimulateWaitingSplashScreen();

            base.OnStartup(e);

            applicationConfiguration = GetApplicationConfiguration();
            SetupCulture(applicationConfiguration);

            // Attached after the settings load, so settings errors never reach this handler. It is
            // attached before the main window is resolved, so mainWindow can still be null when it
            // runs.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            mainWindow = CompositionRoot.ResolveMainWindow(applicationConfiguration);

            LogSoftwareStartInfo();

            mainWindow.Show();
        }

        private static void SimulateWaitingSplashScreen()
        {
            Thread.Sleep(2000);
        }

        private void SetupCulture(ISystemContext systemContext)
        {
            // Forces '.' as the decimal separator on the configured culture, so 1.5 never formats
            // as 1,5. Only the current thread gets this culture.
            systemContext.Culture.NumberFormat.NumberDecimalSeparator = ".";
            Thread.CurrentThread.CurrentCulture = systemContext.Culture;
            Thread.CurrentThread.CurrentUICulture = systemContext.Culture;
        }


        private static ApplicationConfiguration GetApplicationConfiguration()
        {
            return new ApplicationConfiguration(GetAppSettings());
        }

        private static AppSettings GetAppSettings()
        {
            var appSettings = new AppSettings();
            // Reads from the working directory, and optional: false makes a missing file an error.
            new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .Build()
                .Bind(appSettings);
            // With validateAllProperties set to true, any [Required] property left null throws
            // ValidationException and aborts startup.
            Validator.ValidateObject(appSettings, new ValidationContext(appSettings), true);
            return appSettings;
        }
        
        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // If ExceptionObject is not an Exception, null is both logged and shown.
            var exception = e.ExceptionObject as Exception;
            LogThat(exception);
            ExecuteInUIThread(() => { ShowUnhandledExceptionWindow(exception); });
        }
        
        private void LogSoftwareStartInfo()
        {
            ISystemContext context = applicationConfiguration;
            Log.Debug("Application is starting. Version: " + context.Version);
        }

        private static void LogThat(Exception exception)
        {
            Log.Critical("----------------------------------------------------------------------");
            Log.Critical("---------------------  Unhandled Exception  --------------------------");
            Log.Critical("----------------------------------------------------------------------");
            Log.Critical(exception, isUserNotified: true);
        }

        private void ExecuteInUIThread(Action action)
        {
            var dispatcher = new DispatcherAccess();
            dispatcher.Invoke(action);
        }

        private void ShowUnhandledExceptionWindow(Exception exception)
        {
            Log.Debug("Showing unhandled exception window");
            // Re-applies the culture on whichever thread runs this action.
            SetupCulture(applicationConfiguration);
            CompositionRoot.GetUnhandledExceptionWindow(mainWindow, exception).ShowDialog();
        }
    }
}
