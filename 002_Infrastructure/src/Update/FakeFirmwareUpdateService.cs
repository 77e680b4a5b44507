/*
 * Simulates firmware update operations with blocking delays and random results, without contacting
 * any update source.
 */
using Domain.Application.Services;
using Domain.Application.Services.Update;
using Domain.Models;

namespace Infrastructure.Update;

public class FakeFirmwareUpdateService: IFirmwareUpdateService
{
    private IDeviceConnectionService deviceConnectionService;
    public FakeFirmwareUpdateService(IDeviceConnectionService deviceConnectionService)
    {
        this.deviceConnectionService = deviceConnectionService
                        ?? throw new ArgumentNullException(nameof(deviceConnectionService));
    }

    public FirmwareUpdateInfo GetLatestUpdate(Device device)
    {
        SimulateWaiting();

        var random = new Random();
        
        return new FirmwareUpdateInfo
        {
            IsUpToDate = random.Next(0,2) == 0, 
            Version = $"{random.Next(1,10)}.{random.Next(0,10)}.{random.Next(0,10)}.{random.Next(0,10)}"
        };
    }

    public void UpdateFromLocal(Device device, string filePath)
    {
        // Connects through the injected service, waits two seconds, disconnects, then waits one
        // more second.
        deviceConnectionService.Connect(device);
        SimulateWaiting(2);
        deviceConnectionService.Disconnect(device);
        SimulateWaiting();
    }

    public void UpdateFromNetwork(Device device)
    {
        SimulateWaiting(10);
    }

    private void SimulateWaiting(int secondsTimeOut = 1)
    {
        // Blocks the calling thread; the seconds are converted to milliseconds.
        Thread.Sleep(secondsTimeOut * 1000);
    }
}
