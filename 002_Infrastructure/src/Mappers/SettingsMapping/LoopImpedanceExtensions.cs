/*
 * Converts loop-impedance settings to and from a JSON settings node and builds a
 * LoopImpedanceResult from a stored result object. It follows the same pattern as the
 * line-impedance mapping, with a test current entry added and a third lead resistance for PE. The
 * Zs and Ik threshold keys embed the test current name, so they are built by the
 * GetThresholdKeyFor overloads: from the settings object when writing, and from the stored "Itest"
 * text when reading. Parsing reads the limit selection first to decide which threshold or fuse
 * data to read, and the lead-compensation usage decides whether resistances are read and which
 * LoopImpedance constructor is used.
 */
using System.Text.Json.Nodes;
using Common;
using Infrastructure.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Mappers.MeasureResultsMapping;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class LoopImpedanceExtensions
{
    /// <summary>
    /// The four writers set disjoint keys, and threshold key names come from settings.TestCurrent
    /// rather than the "Itest" entry just written, so their order does not change the keys
    /// produced.
    /// </summary>
    public static void FillWith(this JsonNode settingsNode, LoopImpedance settings)
    {
        settingsNode.FillTestCurrent(settings);
        settingsNode.FillFaultVoltageLimit(settings);
        settingsNode.FillLimitSelectionIfNecessary(settings);
        settingsNode.FillLeadCompensation(settings);
    }

    private static void FillTestCurrent(this JsonNode settingsNode, LoopImpedance settings) => settingsNode["Itest"] = settings.TestCurrent.ToNormalized();

    private static void FillFaultVoltageLimit(this JsonNode settingsNode, LoopImpedance settings) => settingsNode["Ul"] = settings.FaultVoltageLimit.ToNormalized();

    private static void FillLimitSelectionIfNecessary(this JsonNode settingsNode, LoopImpedance settings)
    {
        settingsNode["Limit Selection"] = settings.LimitSelection.ToNormalized();
        if (settings.LimitSelection.HasValue)
        {
            settingsNode.FillLimitSelection(settings);
        }
    }

    /// <summary>
    /// Write-side overload: takes the current name from TestCurrent.ToNormalized(), the same text
    /// FillTestCurrent stores under "Itest".
    /// </summary>
    private static string GetThresholdKeyFor(string thresholdType, LoopImpedance settings)
    {
        string itest = settings.TestCurrent.ToNormalized();
        return GetThresholdKeyFor(thresholdType, itest);
    }

    /// <summary>
    /// Shared key format; for example thresholdType "Zs" with currentName "A" gives "Zs A High".
    /// </summary>
    private static string GetThresholdKeyFor(string thresholdType, string currentName) => $"{thresholdType} {currentName} High";

    /// <summary>
    /// Read-side overload: uses the raw "Itest" text, so a threshold is found only when that text
    /// matches what was used for the key on writing; a missing "Itest" throws
    /// NullReferenceException.
    /// </summary>
    private static string GetThresholdKeyFor(string thresholdType, JsonNode node)
    {
        string itest = node["Itest"].ToString();
        return GetThresholdKeyFor(thresholdType, itest);
    }

    /// <summary>
    /// Zs and Ik get explicit branches; every other selection takes the fuse branch, which requires
    /// FuseSelection to hold a value.
    /// </summary>
    private static void FillLimitSelection(this JsonNode settingsNode, LoopImpedance settings)
    {
        if (settings.LimitSelection!.Value == LoopImpedanceLimitSelection.Zs)
        {
            settingsNode.FillZs(settings);
        }
        else if (settings.LimitSelection!.Value == LoopImpedanceLimitSelection.Ik)
        {
            settingsNode.FillIk(settings);
        }
        else
        {
            settingsNode.FillIsc(settings);
        }
    }

    private static void FillZs(this JsonNode settingsNode, LoopImpedance settings)
    {
        string ZsKey = GetThresholdKeyFor("Zs", settings);
        settingsNode[ZsKey] = settings.ZsThresholdInOhm.ToOhm();
    }

    private static void FillIk(this JsonNode settingsNode, LoopImpedance settings)
    {
        string IkKey = GetThresholdKeyFor("Ik", settings);
        settingsNode[IkKey] = settings.IkThresholdInA.ToAmpere(maxPrecision: 3);
    }

    /// <summary>
    /// Fuse fields are written unchanged and read back as raw strings.
    /// </summary>
    private static void FillIsc(this JsonNode settingsNode, LoopImpedance settings)
    {
        settingsNode["Fuse Delay"] = settings.FuseSelection!.Value.Delay;
        settingsNode["Fuse Type"] = settings.FuseSelection!.Value.Type;
        settingsNode["Fuse In"] = settings.FuseSelection!.Value.NominalCurrent;
        settingsNode["Isc"] = settings.FuseSelection!.Value.ShortCircutCurrent;
    }

    /// <summary>
    /// All three lead resistances are written whatever the usage is.
    /// </summary>
    private static void FillLeadCompensation(this JsonNode settingsNode, LoopImpedance settings)
    {
        settingsNode["Lead Compensation"] = settings.LeadCompensationUsage.ToNormalized();
        settingsNode["Rl-lead"] = settings.L_LeadInOhm.ToOhm();
        settingsNode["Rn-lead"] = settings.N_LeadInOhm.ToOhm();
        settingsNode["Rpe-lead"] = settings.PE_LeadInOhm.ToOhm();
    }

    public static LoopImpedance ParseLoopImpedance(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLoopImpedance(), LoopImpedance.CreateWithDefaults);

    /// <summary>
    /// The test current is read first; the Zs or Ik threshold lookups below rebuild their keys from
    /// the same "Itest" entry.
    /// </summary>
    private static LoopImpedance TryParseLoopImpedance(this JsonNode node)
    {
        TestCurrent testCurrent = node["Itest"].ToString().ParseTestCurrent();
        FaultVoltageLimit UL = node["Ul"].ToString().ParseFaultVoltageLimit();
        Maybe<LoopImpedanceLimitSelection> maybeLimitSelection = node["Limit Selection"].ToString().ParseOptionalLoopImpedanceLimitSelection();
        // Each GetXIfPertinent helper returns a value only for its own selection, so at most one
        // of these three is filled and all are Nothing without a selection.
        Maybe<double> ZsThresholdInOhm = maybeLimitSelection.GetZsThresholdIfPertinent(node);
        Maybe<double> IkThresholdInA = maybeLimitSelection.GetIkThresholdIfPertinent(node);
        Maybe<FuseSelection> FuseSelection = maybeLimitSelection.GetFuseSelectionIfPertinent(node);
        (LeadCompensationUsage L_PE_UsageSelection, Maybe<double> L_LeadInOhm, Maybe<double> N_LeadInOhm, Maybe<double> PE_LeadInOhm) = node.GetLeadCompensationUsage();

        return CreateLoopImpedance(testCurrent, UL, maybeLimitSelection, ZsThresholdInOhm, IkThresholdInA, FuseSelection, (L_PE_UsageSelection, L_LeadInOhm, N_LeadInOhm, PE_LeadInOhm));
    }

    private static Maybe<double> GetZsThresholdIfPertinent(this Maybe<LoopImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LoopImpedanceLimitSelection.Zs)
        {
            string ZsKey = GetThresholdKeyFor("Zs", node);
            return node[ZsKey].ToString().ParseOhm();
        }
        return Maybe<double>.Nothing;
    }

    private static Maybe<double> GetIkThresholdIfPertinent(this Maybe<LoopImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LoopImpedanceLimitSelection.Ik)
        {
            string IkKey = GetThresholdKeyFor("Ik", node);
            return node[IkKey].ToString().ParseAmpere();
        }
        return Maybe<double>.Nothing;
    }

    private static Maybe<FuseSelection> GetFuseSelectionIfPertinent(this Maybe<LoopImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LoopImpedanceLimitSelection.Isc)
        {
            string delay = node["Fuse Delay"].ToString();
            string type = node["Fuse Type"].ToString();
            string nominalCurrent = node["Fuse In"].ToString();
            string shortCircutCurrent = node["Isc"].ToString();

            return Maybe<FuseSelection>.From(new FuseSelection(delay, type, nominalCurrent, shortCircutCurrent));
        }
        return Maybe<FuseSelection>.Nothing;
    }

    /// <summary>
    /// Any usage other than Default comes back as UserDefined, and only then are the three
    /// resistances read; under Default all three are Nothing.
    /// </summary>
    private static (LeadCompensationUsage, Maybe<double>, Maybe<double>, Maybe<double>) GetLeadCompensationUsage(this JsonNode node) {
        LeadCompensationUsage leadCompensationUsage = node["Lead Compensation"].ToString().ParseLeadCompensationUsage();
        
        if (leadCompensationUsage == LeadCompensationUsage.Default)
        {
            return (leadCompensationUsage, Maybe<double>.Nothing, Maybe<double>.Nothing, Maybe<double>.Nothing);
        }

        Maybe<double> L_LeadInOhm = node["Rl-lead"].ToString().ParseOhm();
        Maybe<double> N_LeadInOhm = node["Rn-lead"].ToString().ParseOhm();
        Maybe<double> PE_LeadInOhm = node["Rpe-lead"].ToString().ParseOhm();

        return (LeadCompensationUsage.UserDefined, L_LeadInOhm, N_LeadInOhm, PE_LeadInOhm);
    }

    /// <summary>
    /// Default usage picks the constructor without lead resistances; otherwise Item2, Item3 and
    /// Item4 (the L, N and PE values) are passed in that order after the fault voltage limit.
    /// </summary>
    private static LoopImpedance CreateLoopImpedance(TestCurrent testCurrent, FaultVoltageLimit faultVoltageLimit, Maybe<LoopImpedanceLimitSelection> limitSelection, Maybe<double> ZsThresholdInOhm, Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, (LeadCompensationUsage, Maybe<double>, Maybe<double>, Maybe<double>) leadCompensation)
    {
        if (leadCompensation.Item1 == LeadCompensationUsage.Default) {
            return new LoopImpedance(testCurrent, limitSelection, ZsThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit);
        }
        return new LoopImpedance(testCurrent, limitSelection, ZsThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit, leadCompensation.Item2, leadCompensation.Item3, leadCompensation.Item4);
    }

    /// <summary>
    /// Measurements come from "Values" by key, with the test voltage read from "Uf", and are passed
    /// by position, so their order must match the LoopImpedanceResult constructor.
    /// </summary>
    public static LoopImpedanceResult ParseLoopImpedanceResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;
        Maybe<double> Z3 = valuesNode["Zs"].ToString().ParseOhm();
        Maybe<double> IK3 = valuesNode["Ik"].ToString().ParseAmpere();
        Maybe<double> R3 = valuesNode["Rs"].ToString().ParseOhm();
        Maybe<double> L3 = valuesNode["Ls"].ToString().ParseHenry();
        Maybe<double> U3 = valuesNode["Uini"].ToString().ParseVolt();
        Maybe<double> F3 = valuesNode["Fini"].ToString().ParseHertz();
        Maybe<double> TestVoltage = valuesNode["Uf"].ToString().ParseVolt();

        var settingsNode = rootNode["Settings"]!.AsObject();
        LoopImpedance settings = ParseLoopImpedance(settingsNode);
        TestResultInfo results = rootNode.GetResultInfo();
        return new LoopImpedanceResult(results.Description, results.Status, results.ExecutedAt, settings, Z3, IK3, R3, L3, U3, F3, TestVoltage);
    }
}
