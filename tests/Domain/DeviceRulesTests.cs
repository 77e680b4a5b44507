/*
 * Checks the rules for storing a device against an in-memory IDeviceMapper. DeviceValidator reads
 * the stored devices through that mapper, and DeviceService saves through it too; the mapper's
 * FailWith property makes Save throw. xUnit builds a fresh class instance for each test, so every
 * case starts with the seeded Wifi device "Lab tester" / "SN-1" as the only stored device.
 */
using Domain.Application.Mappers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Helpers;
using Domain.Languages;
using Domain.Models;
using Xunit;

namespace Tests.DomainRules;

/// <summary>
/// Adding a device: DeviceValidator refuses a used alias, and a serial number already stored under
/// the same connection mode; DeviceService reports storage failures as DomainException.
/// </summary>
public class DeviceUniquenessTests
{
    private readonly InMemoryDeviceMapper mapper = new();
    private readonly DeviceValidator validator;

    public DeviceUniquenessTests()
    {
        validator = new DeviceValidator(mapper);
        // The seed that every case compares with. Each case differs from it in alias, serial
        // number or connection mode only.
        mapper.Devices.Add(NewDevice("Lab tester", "SN-1", ConnectionMode.Wifi));
    }

    [Fact]
    public void An_alias_already_in_use_is_refused()
    {
        var exception = Assert.Throws<DomainException>(() => validator.Validate(NewDevice("Lab tester", "SN-2", ConnectionMode.Wifi)));

        Assert.Equal(Resources.DuplicatedDeviceAlias, exception.Message);
    }

    [Fact]
    public void A_serial_number_already_stored_for_the_same_connection_mode_is_refused()
    {
        var exception = Assert.Throws<DomainException>(() => validator.Validate(NewDevice("Field tester", "SN-1", ConnectionMode.Wifi)));

        Assert.Equal(Resources.DuplicatedDeviceSerialNumber, exception.Message);
    }

    [Fact]
    public void The_same_unit_may_be_stored_once_more_under_the_other_connection_mode()
    {
        // There is no assertion: the test passes as long as Validate does not throw. "SN-1" is
        // stored only under Wifi, so the same serial under Usb is accepted.
        validator.Validate(NewDevice("Lab tester over USB", "SN-1", ConnectionMode.Usb));
    }

    [Fact]
    public void A_storage_failure_while_saving_reaches_the_caller_as_a_DomainException()
    {
        var failure = new InfrastructureException("disk full");
        // With FailWith set, the mapper's next Save throws this exact instance, so Assert.Same
        // below can check that the service wrapped it rather than replacing it.
        mapper.FailWith = failure;

        var exception = Assert.Throws<DomainException>(() => new DeviceService(mapper).Save(NewDevice("Field tester", "SN-2", ConnectionMode.Wifi)));

        Assert.Equal(Resources.ErrorSave, exception.Message);
        Assert.Same(failure, exception.InnerException);
    }

    private static Device NewDevice(string alias, string serialNumber, ConnectionMode connectionMode)
    {
        // DeviceHelper.New is given only alias and connection mode here, so the serial number is
        // set on the returned device.
        var device = DeviceHelper.New(alias: alias, connectionMode: connectionMode);
        device.SerialNumber = serialNumber;
        return device;
    }
}

/// <summary>
/// MinimumDeviceVersionChecker: the firmware version is compared part by part, after dropping
/// everything that is not a digit or a dot.
/// </summary>
public class MinimumFirmwareVersionTests
{
    [Theory]
    [InlineData("1.9", "1.10", true)]
    [InlineData("1.10", "1.10", false)]
    [InlineData("v2.3.1-beta", "2.3", false)]
    public void An_update_is_asked_for_only_below_the_minimum(string firmwareVersion, string minimumVersion, bool expected)
    {
        var checker = new MinimumDeviceVersionChecker(new VersionContext(minimumVersion));
        var device = DeviceHelper.New();
        device.FirmwareVersion = firmwareVersion;

        Assert.Equal(expected, checker.ShouldUpdate(device));
    }

    private sealed record VersionContext(string MinimumRequiredFrimwareVersion) : IDeviceVersionCheckerContext;
}

/// <summary>
/// GetAll returns a copy of Devices, so a caller enumerating it is not disturbed by a later Add or
/// Remove on the list.
/// </summary>
internal sealed class InMemoryDeviceMapper : IDeviceMapper
{
    public List<Device> Devices { get; } = [];

    public InfrastructureException? FailWith { get; set; }

    public IEnumerable<Device> GetAll() => Devices.ToList();

    public void Save(Device device)
    {
        // The check comes before the Add, so a failing save leaves Devices unchanged.
        if (FailWith != null)
        {
            throw FailWith;
        }

        Devices.Add(device);
    }

    public void Delete(Device device) => Devices.Remove(device);
}
