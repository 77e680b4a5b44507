/*
 * Serves an in-memory profile list for every device, after a one-second delay per call. The list
 * starts with two profiles with fixed Ids. The second profile also carries continuity test
 * settings, which the constructor sets. Save appends and Delete removes from that shared list.
 */
using Domain.Application.Mappers;
using Domain.Models;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Common;
using System;
using System.Collections.Generic;

namespace Infrastructure.Mappers.Fakes;

public class FakeProfileMapper : IProfileMapper
{
    private Profile aProfile;
    private List<Profile>? profilesStore;
    /// <summary>
    /// Built on first access, after the constructor has finished. The list therefore includes
    /// aProfile with its ContinuityExternal already set.
    /// </summary>
    private List<Profile> profiles
        => profilesStore ??= new()
        {
            new Profile(
                id: Guid.Parse("b921bc81-b908-4690-b4ab-688055822964"),
                name: "Jordan",
                description: "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem."),
            aProfile,
        };

    public FakeProfileMapper()
    {
        aProfile = new Profile(
            id: Guid.Parse("63eacd88-fc30-4834-af78-ce63fd93fa1e"),
            name: "Morgan",
            description: "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem.");

        var continuityExternal = GetContinuityExternal();

        aProfile.ContinuityExternal = continuityExternal;
    }

    /// <summary>
    /// Builds continuity settings with a 100 mA nominal current and a resistance window of 0 to 120
    /// ohm. Measurement stops on a timer after 180 s. Two wires are used, and there is no
    /// compensation resistance or wire section.
    /// </summary>
    private static ContinuityExternal GetContinuityExternal()
    {
        double thresholdApartSocketsMin = 000.0;
        double thresholdApartSocketsMax = 120.0;
        var stopCriterion = StopCriterionType.Timer;
        // An int in seconds, turned into a TimeSpan below: 180 becomes three minutes.
        var maxMeasurementDurationS = 180;

        return new ContinuityExternal(
          selectedNominalCurrent: NominalCurrent._100mA,
          lowResistanceInOhm: Maybe.From(thresholdApartSocketsMin),
          highResistanceInOhm: Maybe.From(thresholdApartSocketsMax),
          compensationResistanceInOhm: Maybe<double>.Nothing,
          stopCriterionDuration: Maybe.From(TimeSpan.FromSeconds(maxMeasurementDurationS)),
          stopCriterionType: stopCriterion,
          wireType: WireType.TwoWires,
          wiresSection: Maybe<WiresSection>.Nothing);
    }

    public IEnumerable<Profile> FindByDevice(Device device)
    {
        Thread.Sleep(1000);

        return profiles;
    }

    public void Save(Profile profile, Device device)
    {
        Thread.Sleep(1000);

        // Nothing stops a duplicate: saving the same profile twice lists it twice.
        profiles.Add(profile);
    }

    public void Delete(Profile profile, Device device)
    {
        Thread.Sleep(1000);

        profiles.Remove(profile);
    }
}
