/*
 * Supplies view models to the presentation layer. Two fixed ones are exposed as properties, and
 * three groups of menu view models are returned as sequences. A page view model is looked up from
 * a ViewModelInfo.
 */
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.MainWindow;

namespace Presentation.ViewModel.ViewModelProvider;

public interface IViewModelProvider
{
    MenuViewModel MyDevicesMenuViewModel { get; }
    MainWindowViewModel MainWindowViewModel { get; }

    IEnumerable<MenuViewModel> GetDeviceMenusViewModels();
    IEnumerable<MenuViewModel> GetMeasuresMenusViewModels();
    IEnumerable<MenuViewModel> GetSettingsMenusViewModels();

    PageViewModel GetViewModelByInfo(ViewModelInfo viewModelInfo);
}
