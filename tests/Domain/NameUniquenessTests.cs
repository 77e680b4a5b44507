/*
 * Checks that profile and visual-inspection names stay unique per device. The tests go through the
 * chain the program builds: a name-uniqueness validator wraps the plain service, and both share
 * one store over an in-memory mapper. The names are checked against the device loaded last, so
 * every test calls GetAll before saving. The validator then also tracks the saves and deletes made
 * through it. The mappers keep one list per device: Put seeds entries without going through the
 * services, and On reads them back.
 */
using Domain.Application.Mappers;
using Domain.Application.Services;
using Domain.Application.Services.VisualInspections;
using Domain.Exceptions;
using Domain.Helpers;
using Domain.Languages;
using Domain.Models;
using Domain.Models.VisualInspections;
using Xunit;

namespace Tests.DomainRules;

/// <summary>
/// Profile names through the chain CompositionRoot builds: ProfileNameUniquenessValidator over
/// ProfileService, both over one ProfileStore that wraps the device's profile mapper.
/// </summary>
public class ProfileNameUniquenessTests
{
    private readonly Device device = DeviceHelper.New();
    private readonly InMemoryProfileMapper mapper = new();
    private readonly IProfileService service;

    public ProfileNameUniquenessTests()
    {
        // One store is passed to both the service and the validator, so the validator sees what
        // the service loads and saves.
        var store = new ProfileStore(mapper);
        service = new ProfileNameUniquenessValidator(new ProfileService(store), store);
    }

    [Fact]
    public void A_name_already_on_the_device_is_refused_whatever_its_case_and_spaces()
    {
        mapper.Put(device, new Profile("Kitchen Check", ""));
        // GetAll loads the seeded "Kitchen Check", and the save below is compared with it.
        service.GetAll(device);

        // "KITCHENCHECK" differs from "Kitchen Check" only in case and the space, and it is still
        // refused.
        var exception = Assert.Throws<DomainException>(() => service.Save(new Profile("KITCHENCHECK", ""), device));

        Assert.Equal(Resources.ErrorDuplicateProfileName, exception.Message);
        // The refused profile never reached the mapper.
        Assert.Single(mapper.On(device));
    }

    [Fact]
    public void Saving_a_loaded_profile_again_does_not_clash_with_itself()
    {
        var existing = new Profile("Kitchen", "");
        mapper.Put(device, existing);
        service.GetAll(device);

        existing.Description = "changed";
        // This is the same instance that was loaded, so it does not clash with its own name; the
        // mapper still holds one entry, now with the new description.
        service.Save(existing, device);

        Assert.Equal("changed", mapper.On(device).Single().Description);
    }

    [Fact]
    public void A_profile_saved_in_this_session_holds_its_name_until_it_is_deleted()
    {
        service.GetAll(device);
        var first = new Profile("Workshop", "");
        service.Save(first, device);

        // The name taken by first is held from its save in this session, without a reload.
        Assert.Throws<DomainException>(() => service.Save(new Profile("Workshop", ""), device));

        service.Delete(first, device);
        service.Save(new Profile("Workshop", ""), device);
        Assert.Single(mapper.On(device));
    }

    [Fact]
    public void Names_are_checked_against_the_device_loaded_last()
    {
        var otherDevice = DeviceHelper.New(alias: "Other");
        mapper.Put(device, new Profile("Workshop", ""));
        service.GetAll(device);
        // Loading otherDevice last replaces the names being checked, so "Workshop" on device no
        // longer counts.
        service.GetAll(otherDevice);

        service.Save(new Profile("Workshop", ""), otherDevice);

        Assert.Single(mapper.On(otherDevice));
    }

    [Fact]
    public void A_failed_save_is_reported_as_a_DomainException_and_does_not_take_the_name()
    {
        service.GetAll(device);
        var failure = new InfrastructureException("device unreachable");
        mapper.FailWith = failure;

        var exception = Assert.Throws<DomainException>(() => service.Save(new Profile("Workshop", ""), device));

        Assert.Equal(Resources.ErrorSave, exception.Message);
        Assert.Same(failure, exception.InnerException);
        // Once the failure is cleared the same name saves, which shows the failed attempt did not
        // take it.
        mapper.FailWith = null;
        service.Save(new Profile("Workshop", ""), device);
    }
}

/// <summary>
/// Visual-inspection names through VisualInspectionNameUniquenessValidator over
/// VisualInspectionService and one VisualInspectionStore, as CompositionRoot wires them. The service
/// waits a second on each call, so the cases are few.
/// </summary>
public class VisualInspectionNameUniquenessTests
{
    private readonly Device device = DeviceHelper.New();
    private readonly InMemoryVisualInspectionMapper mapper = new();
    private readonly IVisualInspectionService service;

    public VisualInspectionNameUniquenessTests()
    {
        var store = new VisualInspectionStore(mapper);
        // The same layout as the profile chain: one store shared by the service and the validator.
        service = new VisualInspectionNameUniquenessValidator(new VisualInspectionService(store), store);
    }

    [Fact]
    public void A_name_already_on_the_device_is_refused_whatever_its_case_and_spaces()
    {
        mapper.Put(device, VisualInspectionHelper.New("Cable check"));
        service.GetAll(device);

        // "CABLE CHECK" differs from "Cable check" only in case.
        var exception = Assert.Throws<DomainException>(() => service.Save(VisualInspectionHelper.New("CABLE CHECK"), device));

        Assert.Equal(Resources.ErrorDuplicateVisualInspectionName, exception.Message);
        Assert.Single(mapper.On(device));
    }

    [Fact]
    public void Saving_a_loaded_inspection_again_does_not_clash_with_itself()
    {
        var existing = VisualInspectionHelper.New("Cable check");
        mapper.Put(device, existing);
        service.GetAll(device);

        service.Save(existing, device);

        Assert.Single(mapper.On(device));
    }

    [Fact]
    public void A_deleted_inspection_frees_its_name()
    {
        var existing = VisualInspectionHelper.New("Cable check");
        mapper.Put(device, existing);
        service.GetAll(device);

        service.Delete(existing, device);
        // After Delete through the validator, a new instance can take the freed name.
        service.Save(VisualInspectionHelper.New("Cable check"), device);

        Assert.Single(mapper.On(device));
    }
}

internal sealed class InMemoryProfileMapper : IProfileMapper
{
    /// <summary>
    /// One list per Device key.
    /// </summary>
    private readonly Dictionary<Device, List<Profile>> profiles = [];

    public InfrastructureException? FailWith { get; set; }

    public void Put(Device device, Profile profile) => On(device).Add(profile);

    public List<Profile> On(Device device)
        => profiles.TryGetValue(device, out var list) ? list : profiles[device] = [];

    /// <summary>
    /// Returns a copy of the device's list.
    /// </summary>
    public IEnumerable<Profile> FindByDevice(Device device) => On(device).ToList();

    public void Save(Profile profile, Device device)
    {
        if (FailWith != null)
        {
            throw FailWith;
        }

        // Save adds only a profile the list does not already contain (by List.Contains), so saving
        // a loaded profile again keeps one entry.
        if (!On(device).Contains(profile))
        {
            On(device).Add(profile);
        }
    }

    public void Delete(Profile profile, Device device) => On(device).Remove(profile);
}

internal sealed class InMemoryVisualInspectionMapper : IVisualInspectionMapper
{
    /// <summary>
    /// The same per-device layout as InMemoryProfileMapper, without FailWith.
    /// </summary>
    private readonly Dictionary<Device, List<VisualInspection>> inspections = [];

    public void Put(Device device, VisualInspection inspection) => On(device).Add(inspection);

    public List<VisualInspection> On(Device device)
        => inspections.TryGetValue(device, out var list) ? list : inspections[device] = [];

    public IEnumerable<VisualInspection> FindByDevice(Device device) => On(device).ToList();

    public void Save(VisualInspection inspection, Device device)
    {
        if (!On(device).Contains(inspection))
        {
            On(device).Add(inspection);
        }
    }

    public void Delete(VisualInspection inspection, Device device) => On(device).Remove(inspection);
}
