/*
 * Converts line-impedance settings to and from a JSON settings node and builds a
 * LineImpedanceResult from a stored result object. Writing goes through small Fill helpers that
 * put the fault voltage limit, the limit selection with only the threshold or fuse keys for that
 * selection, and the lead-compensation keys. Parsing mirrors this: the limit selection is read
 * first and decides which of the Zi threshold, Ik threshold or fuse selection is read, and the
 * lead-compensation usage decides whether lead resistances are read and which LineImpedance
 * constructor is used. Result parsing combines the "Values" measurements with the parsed
 * "Settings" and the GetResultInfo data.
 */
using System.Text.Json.Nodes;
using Common;
using Infrastructure.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Mappers.MeasureResultsMapping;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class LineImpedanceExtensions
{
    /// <summary>
    /// Writes Ul, then the limit selection with its dependent keys, then the lead keys; the lead
    /// keys are written even when usage is Default.
    /// </summary>
    public static void FillWith(this JsonNode settingsNode, LineImpedance settings)
    {
        settingsNode.FillFaultVoltageLimit(settings);
        settingsNode.FillLimitSelectionIfNecessary(settings);
        settingsNode.FillLeadCompensation(settings);
    }

    private static void FillFaultVoltageLimit(this JsonNode settingsNode, LineImpedance settings) => settingsNode["Ul"] = settings.FaultVoltageLimit.ToNormalized();

    private static void FillLimitSelectionIfNecessary(this JsonNode settingsNode, LineImpedance settings)
    {
        // The selection key is always written, even when the Maybe is empty; dependent keys follow
        // only when a selection exists.
        settingsNode["Limit Selection"] = settings.LimitSelection.ToNormalized();
        if (settings.LimitSelection.HasValue)
        {
            settingsNode.FillLimitSelection(settings);
        }
    }
    
    /// <summary>
    /// Zi and Ik get explicit branches; any other selection, which on the parse side means Isc,
    /// takes the fuse branch, and that branch requires FuseSelection to hold a value.
    /// </summary>
    private static void FillLimitSelection(this JsonNode settingsNode, LineImpedance settings) 
    {
        if (settings.LimitSelection!.Value == LineImpedanceLimitSelection.Zi)
        {
            settingsNode.FillZi(settings);
        }
        else if (settings.LimitSelection!.Value == LineImpedanceLimitSelection.Ik)
        {
            settingsNode.FillIk(settings);
        }
        else
        {
            settingsNode.FillIsc(settings);
        }
    }

    private static void FillZi(this JsonNode settingsNode, LineImpedance settings)
    {
        settingsNode["Zi High"] = settings.ZiThresholdInOhm.ToOhm();
    }

    private static void FillIk(this JsonNode settingsNode, LineImpedance settings)
    {
        settingsNode["Ik High"] = settings.IkThresholdInA.ToAmpere(maxPrecision: 3);
    }

    /// <summary>
    /// Fuse fields are written as stored, with no unit conversion, and are read back as raw
    /// strings.
    /// </summary>
    private static void FillIsc(this JsonNode settingsNode, LineImpedance settings)
    {
        settingsNode["Fuse Delay"] = settings.FuseSelection!.Value.Delay;
        settingsNode["Fuse Type"] = settings.FuseSelection!.Value.Type;
        settingsNode["Fuse In"] = settings.FuseSelection!.Value.NominalCurrent;
        settingsNode["Isc"] = settings.FuseSelection!.Value.ShortCircutCurrent;
    }

    private static void FillLeadCompensation(this JsonNode settingsNode, LineImpedance settings)
    {
        settingsNode["Lead Compensation"] = settings.LeadCompensationUsage.ToNormalized();
        settingsNode["Rl-lead"] = settings.L_LeadInOhm.ToOhm();
        settingsNode["Rn-lead"] = settings.N_LeadInOhm.ToOhm();
    }

    public static LineImpedance ParseLineImpedance(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLineImpedance(), LineImpedance.CreateWithDefaults);

    /// <summary>
    /// Each GetXIfPertinent helper returns a value only for its own selection, so at most one of
    /// the Zi threshold, Ik threshold and fuse selection is filled, and all three are Nothing when
    /// no selection is stored.
    /// </summary>
    private static LineImpedance TryParseLineImpedance(this JsonNode node)
    {
        FaultVoltageLimit UL = node["Ul"].ToString().ParseFaultVoltageLimit();
        Maybe<LineImpedanceLimitSelection> maybeLimitSelection = node["Limit Selection"].ToString().ParseOptionalLineImpedanceLimitSelection();
        Maybe<double> ZiThresholdInOhm = maybeLimitSelection.GetZiThresholdIfPertinent(node);
        Maybe<double> IkThresholdInA = maybeLimitSelection.GetIkThresholdIfPertinent(node);
        Maybe<FuseSelection> FuseSelection = maybeLimitSelection.GetFuseSelectionIfPertinent(node);
        (LeadCompensationUsage L_PE_UsageSelection, Maybe<double> PE_LeadInOhm, Maybe<double> N_LeadInOhm) = node.GetLeadCompensationUsage();

        // The lead tuple keeps GetLeadCompensationUsage's order: usage, then the "Rl-lead" value,
        // then the "Rn-lead" value.
        return CreateLineImpedance(UL, maybeLimitSelection, ZiThresholdInOhm, IkThresholdInA, FuseSelection, (L_PE_UsageSelection, PE_LeadInOhm, N_LeadInOhm));
    }

    private static Maybe<double> GetZiThresholdIfPertinent(this Maybe<LineImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LineImpedanceLimitSelection.Zi)
        {
            return node["Zi High"].ToString().ParseOhm();
        }
        return Maybe<double>.Nothing;
    }

    private static Maybe<double> GetIkThresholdIfPertinent(this Maybe<LineImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LineImpedanceLimitSelection.Ik)
        {
            return node["Ik High"].ToString().ParseAmpere();
        }
        return Maybe<double>.Nothing;
    }

    private static Maybe<FuseSelection> GetFuseSelectionIfPertinent(this Maybe<LineImpedanceLimitSelection> limitSelection, JsonNode node) {
        if (limitSelection.HasValue && limitSelection.Value == LineImpedanceLimitSelection.Isc)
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
    /// Any stored usage other than Default comes back as UserDefined, and only then are the two
    /// lead resistances read; under Default both are Nothing and the lead keys are not touched.
    /// </summary>
    private static (LeadCompensationUsage, Maybe<double>, Maybe<double>) GetLeadCompensationUsage(this JsonNode node) {
        LeadCompensationUsage L_PE_UsageSelection = node["Lead Compensation"].ToString().ParseLeadCompensationUsage();
        
        if (L_PE_UsageSelection == LeadCompensationUsage.Default)
        {
            return (L_PE_UsageSelection, Maybe<double>.Nothing, Maybe<double>.Nothing);
        }

        Maybe<double> L_LeadInOhm = node["Rl-lead"].ToString().ParseOhm();
        Maybe<double> N_LeadInOhm = node["Rn-lead"].ToString().ParseOhm();

        return (LeadCompensationUsage.UserDefined, L_LeadInOhm, N_LeadInOhm);
    }

    /// <summary>
    /// Default usage picks the constructor without lead resistances; otherwise Item2 and Item3 go
    /// in as the two trailing arguments. The fault voltage limit is passed after the fuse selection
    /// here, unlike the parse order.
    /// </summary>
    private static LineImpedance CreateLineImpedance(FaultVoltageLimit faultVoltageLimit, Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm, Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, (LeadCompensationUsage, Maybe<double>, Maybe<double>) leadCompensation)
    {
        if (leadCompensation.Item1 == LeadCompensationUsage.Default) {
            return new LineImpedance(limitSelection, ZiThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit);
        }
        return new LineImpedance(limitSelection, ZiThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit, leadCompensation.Item2, leadCompensation.Item3);
    }

    /// <summary>
    /// Measurements are read from "Values" by key and passed by position, so Z, IS, R, L, U, F must
    /// stay in the LineImpedanceResult constructor's order.
    /// </summary>
    public static LineImpedanceResult ParseLineImpedanceResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;
        Maybe<double> Z = valuesNode["Zi"].ToString().ParseOhm();
        Maybe<double> IS = valuesNode["Ik"].ToString().ParseAmpere();
        Maybe<double> R = valuesNode["Ri"].ToString().ParseOhm();
        Maybe<double> L = valuesNode["Li"].ToString().ParseHenry();
        Maybe<double> U = valuesNode["Uini"].ToString().ParseVolt();
        Maybe<double> F = valuesNode["Fini"].ToString().ParseHertz();

        var settingsNode = rootNode["Settings"]!.AsObject();
        LineImpedance settings = ParseLineImpedance(settingsNode);
        TestResultInfo results = rootNode.GetResultInfo();
        return new LineImpedanceResult(results.Description, results.Status, results.ExecutedAt, settings, Z, IS, R, L, U, F);
    }
}
