/*
 * Keeps an in-memory device list seeded with one device and answers calls after fixed delays. Save
 * and Delete throw a generic exception at random before touching the list.
 */
using Domain.Application.Mappers;
using Domain.Helpers;
using Domain.Models;

namespace Infrastructure.Mappers.Fakes;

public class FakeDeviceMapper : IDeviceMapper
{
    private List<Device> devices;

    public IEnumerable<Device> GetAll()
    {
        Thread.Sleep(1000);

        return devices;
    }

    public void Save(Device device)
    {
        Thread.Sleep(2000);

        // Next(1, 100) yields 1 to 99, and 19 of those are multiples of 5, so about one save in
        // five throws.
        if (new Random().Next(1, 100) % 5 == 0)
        {
            throw new Exception("An error occured");
        }

        // A device whose Id is already listed is not replaced, so Save adds but never updates.
        if (devices.FirstOrDefault(d => d.Id == device.Id) == null)
        {
            devices.Add(device);
        }
    }

    public void Delete(Device device)
    {
        Thread.Sleep(1000);

        // Next(1, 10) yields 1 to 9, and four of those are even, so a delete throws with
        // probability 4/9.
        if (new Random().Next(1, 10) % 2 == 0)
        {
            throw new Exception("An error occured");
        }

        devices.Remove(device);
    }

    public FakeDeviceMapper()
    {
        devices = new List<Device>()
        {
            DeviceHelper.New("D 123", "Device", "192.168.1.1", null, default(ConnectionMode))
        };
    }
}
