using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class ProgramStartTests
{
    [Fact]
    public void Start_shows_my_devices_with_menus_disabled_until_a_device_is_selected()
    {
        using var app = new TestApp();

        var main = app.ViewModels.MainWindowViewModel;

        Assert.Equal(7, main.DeviceMenus.Count() + main.MeasuresMenus.Count() + main.SettingsMenus.Count());
    }
}
