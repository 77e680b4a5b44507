/*
 * Runs code synchronously on the application's UI thread dispatcher.
 */
using Presentation.ViewModel.ViewModels.Common;
using System;

namespace Presentation.WPF.Dialogs
{
    public class DispatcherAccess : IDispatcherAccess
    {
        public void Invoke(Action action)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate { action.Invoke(); });
        }

        public void RefreshUI()
        {
            // Waiting on an empty Render-priority delegate lets queued work of that priority or
            // higher run first.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate { }, System.Windows.Threading.DispatcherPriority.Render);
        }
    }
}
