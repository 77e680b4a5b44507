/*
 * Exercises the domain's read paths. These are the FuseTable name lookups, HistoryServiceFactory
 * over a private factory that hands out two InMemoryHistoryMapper instances, and the status and
 * type tagging done by MeasureResult and AutomaticScriptResult. The two history mappers differ
 * only in the name of their single site, so a test can tell which source a service read from.
 */
using Common;
using Domain.Application.Mappers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Helpers;
using Domain.Languages;
using Domain.Models;
using Domain.Models.Fuses;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Xunit;

namespace Tests.DomainRules;

/// <summary>
/// The impedance editors pick a fuse as table[delay][type].Fuses, so each step must match by name.
/// </summary>
public class FuseTableLookupTests
{
    /// <summary>
    /// Two delays, each with the same two types and one 16A fuse. Only the short-circuit current
    /// differs, so the value found shows the path taken: "0.4s" then "LSC" gives 96A.
    /// </summary>
    private readonly FuseTable table = new(
    [
        new FuseDelay("0.1s", [new FuseType("LSB", [new Fuse("16A", "80A")]), new FuseType("LSC", [new Fuse("16A", "160A")])]),
        new FuseDelay("0.4s", [new FuseType("LSB", [new Fuse("16A", "48A")]), new FuseType("LSC", [new Fuse("16A", "96A")])])
    ]);

    [Fact]
    public void A_fuse_is_found_by_delay_name_then_type_name()
    {
        var fuse = table["0.4s"]["LSC"].Fuses.Single();

        Assert.Equal("16A", fuse.NominalCurrent);
        Assert.Equal("96A", fuse.ShortCircuitCurrent);
    }

    [Fact]
    public void An_unknown_delay_is_not_answered_with_another_one()
    {
        // The indexer throws InvalidOperationException for a delay name that is not in the table.
        Assert.Throws<InvalidOperationException>(() => table["5s"]);
    }

    [Fact]
    public void A_table_without_delays_is_refused()
    {
        Assert.Throws<ArgumentException>(() => new FuseTable([]));
    }
}

/// <summary>
/// History reads through HistoryServiceFactory and HistoryService, and the tagging of results that
/// the history and report screens sort by.
/// </summary>
public class HistoryLookupTests
{
    private readonly Device device = DeviceHelper.New();
    private readonly InMemoryHistoryMapper deviceHistory = new("Device site");
    private readonly InMemoryHistoryMapper localHistory = new("Local site");
    private readonly HistoryServiceFactory factory;

    public HistoryLookupTests()
    {
        // CreateFTP services read deviceHistory and CreateLocal services read localHistory,
        // because the private factory returns those two mappers.
        factory = new HistoryServiceFactory(new HistoryMapperFactory(deviceHistory, localHistory));
    }

    [Fact]
    public void Device_and_local_history_each_read_their_own_source_and_are_built_once()
    {
        Assert.Equal("Device site", factory.CreateFTP().GetSites(device).Single().Name);
        Assert.Equal("Local site", factory.CreateLocal().GetSites(device).Single().Name);
        // Two calls return the same instance, so the factory keeps the service it built rather
        // than building another.
        Assert.Same(factory.CreateFTP(), factory.CreateFTP());
    }

    [Fact]
    public void Results_of_a_tested_object_are_read_for_that_object()
    {
        var site = deviceHistory.Sites.Single();
        // Results is keyed by this TestedObject. The same instance is used to store and to look
        // up, so the lookup does not depend on how TestedObject defines equality.
        var testedObject = new TestedObject("Drill", Maybe<string>.Nothing, Maybe<string>.Nothing, Maybe<string>.Nothing, site);
        var result = MeasureResult<PhaseRotationResult>.FromSingleTest(NewPhaseRotationResult());
        deviceHistory.Results[testedObject] = [result];

        Assert.Same(result, factory.CreateFTP().GetResults(testedObject, device).Single());
    }

    [Fact]
    public void A_storage_failure_reaches_the_caller_as_a_DomainException()
    {
        var failure = new InfrastructureException("no such directory");
        // Only the local mapper fails: GetSites throws this instance, and the service wraps it
        // with the ErrorGet message.
        localHistory.FailWith = failure;

        var exception = Assert.Throws<DomainException>(() => factory.CreateLocal().GetSites(device));

        Assert.Equal(Resources.ErrorGet, exception.Message);
        Assert.Same(failure, exception.InnerException);
    }

    [Fact]
    public void A_single_test_result_is_tagged_with_its_own_test_type_and_name()
    {
        var measureResult = MeasureResult<PhaseRotationResult>.FromSingleTest(NewPhaseRotationResult());

        Assert.Equal(MeasureType.SingleTest, measureResult.Type);
        Assert.Equal(SingleTestType.PhaseRotation, measureResult.SingleTestType);
        Assert.Equal(nameof(SingleTestType.PhaseRotation), measureResult.Name);
        Assert.Equal(MeasureStatus.Failed, measureResult.GetResult<PhaseRotationResult>().Status);
        // Asking for a result type other than the one stored throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => measureResult.GetResult<RCDRampResult>());
    }

    [Fact]
    public void A_script_result_takes_the_most_severe_status_of_its_measures()
    {
        var passed = MeasureResult<PhaseRotationResult>.FromSingleTest(NewPhaseRotationResult() with { Status = MeasureStatus.Success });
        var aborted = MeasureResult<PhaseRotationResult>.FromSingleTest(NewPhaseRotationResult() with { Status = MeasureStatus.Aborted });

        // The statuses are Success, Aborted, Success, and the script reports Aborted, so Aborted
        // outranks Success even when it sits in the middle of the list.
        var script = new AutomaticScriptResult("Script", "", DateTime.Now, [passed, aborted, passed]);

        Assert.Equal(MeasureStatus.Aborted, script.Status);
    }

    /// <summary>
    /// Base result: Failed status, a phase sequence string and no numeric values. Tests change
    /// Status through a with expression.
    /// </summary>
    private static PhaseRotationResult NewPhaseRotationResult()
        => new("", MeasureStatus.Failed, DateTime.Now, Maybe<string>.From("L1-L3-L2"),
            Maybe<double>.Nothing, Maybe<double>.Nothing, Maybe<double>.Nothing, Maybe<double>.Nothing);

    /// <summary>
    /// Hands back the mappers it was built with, the same instance on every call.
    /// </summary>
    private sealed class HistoryMapperFactory(IHistoryMapper ftp, IHistoryMapper local) : IHistoryMapperFactory
    {
        public IHistoryMapper CreateFTP() => ftp;

        public IHistoryMapper CreateLocal() => local;
    }
}

/// <summary>
/// Each instance holds one Site built from the constructor's name. GetSites returns that list, or
/// throws FailWith when it is set.
/// </summary>
internal sealed class InMemoryHistoryMapper(string siteName) : IHistoryMapper
{
    public List<Site> Sites { get; } = [new Site(siteName, [])];

    public Dictionary<TestedObject, List<MeasureResult>> Results { get; } = [];

    public InfrastructureException? FailWith { get; set; }

    public IEnumerable<Site> GetSites(Device device) => FailWith != null ? throw FailWith : Sites;

    public IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device)
        => Results.TryGetValue(testedObject, out var results) ? results : [];
}
