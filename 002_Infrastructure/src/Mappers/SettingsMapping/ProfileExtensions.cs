/*
 * Builds a Profile from its JSON form. ParseProfile reads the name and optional description and
 * creates the Profile. FillProfile then walks the "Profile Settings" object section by section,
 * assigning each parsed test configuration to the matching Profile property. Each Fill helper logs
 * a debug line and delegates to a Parse extension from the other mapping classes. Some of those,
 * such as ParsePowerSocket and ParsePowerClamp, fall back to model defaults through
 * ParseOrDefault.
 */
using Common.Logging;
using Domain.Models;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

static class ProfileExtensions
{
    /// <summary>
    /// A missing "Profile Name" gives a null node, so ToString throws and the name is required. A
    /// missing description falls back to an empty string through the null-conditional. "Profile
    /// Settings" must be present and a JSON object, or AsObject fails before any section is read.
    /// </summary>
    public static Profile ParseProfile(this JsonNode node)
    {
        Log.Debug("Convert json profile to Profile");

        var name = node["Profile Name"].ToString();
        var description = node["Profile Description"]?.ToString() ?? string.Empty;

        var profile = new Profile(name, description);

        Log.Debug($"Filling in profile '{name}' (description '{description}')");

        profile.FillProfile(node["Profile Settings"].AsObject());
        
        return profile;
    }

    /// <summary>
    /// Every section key must exist and be an object, because the indexer returns null for a
    /// missing key and AsObject on null throws. One absent section therefore aborts the whole
    /// profile, even where a per-test parser would default on bad values. The "Leakage" object is
    /// handed to three fillers, and each picks its own settings from it.
    /// </summary>
    static void FillProfile(this Profile profile, JsonObject settings)
    {
        profile.FillPreferences(settings["Setup"].AsObject());
        profile.FillContinuity(settings["Continuity"].AsObject());
        profile.FillInsulation(settings["Insulation"].AsObject());
        profile.FillDielectricSingleVoltage(settings["Dielectric Single Voltage"].AsObject());
        profile.FillDielectricRamp(settings["Dielectric Ramp"].AsObject());
        profile.FillRCDNoTrip(settings["RCD No Trip"].AsObject());
        profile.FillRCDPulse(settings["RCD Pulse"].AsObject());
        profile.FillRCDRamp(settings["RCD Ramp"].AsObject());
        profile.FillLoopImpedance(settings["Loop Impedance"].AsObject());
        profile.FillLineImpedance(settings["Line Impedance"].AsObject());
        profile.FillPower(settings["Power"].AsObject());
        profile.FillPowerAndLeakage(settings["Power and Leakage"].AsObject());
        profile.FillTouchLeakage(settings["Touch Leakage"].AsObject());
        profile.FillLeakageDirect(settings["Leakage"].AsObject());
        profile.FillLeakageDifferential(settings["Leakage"].AsObject());
        profile.FillLeakageSubstitution(settings["Leakage"].AsObject());
        profile.FillDischarge(settings["Discharge"].AsObject());
    }

    /// <summary>
    /// One node yields both the external and the socket configuration, assigned one after the
    /// other.
    /// </summary>
    static void FillContinuity(this Profile profile, JsonObject continuityNode)
    {
        Log.Debug("Filling Continuity (external)");
        profile.ContinuityExternal = continuityNode.ParseContinuityExternal();

        Log.Debug("Filling Continuity (socket)");
        profile.ContinuitySocket = continuityNode.ParseContinuitySocket();
    }

    static void FillInsulation(this Profile profile, JsonObject insulationNode)
    {
        Log.Debug("Filling Insulation (external)");
        profile.InsulationExternal = insulationNode.ParseInsulationExternal();

        Log.Debug("Filling Insulation (socket)");
        profile.InsulationSocket = insulationNode.ParseInsulationSocket();
    }

    static void FillDielectricSingleVoltage(this Profile profile, JsonObject dielectricSingleVoltageNode)
    {
        Log.Debug("Filling Dielectric Single Voltage");
        profile.DielectricSingleVoltage = dielectricSingleVoltageNode.ParseDielectricSingleVoltage();
    }

    static void FillDielectricRamp(this Profile profile, JsonObject dielectricRampNode)
    {
        Log.Debug("Filling Dielectric Ramp");
        profile.DielectricRamp = dielectricRampNode.ParseDielectricRamp();
    }

    static void FillRCDNoTrip(this Profile profile, JsonObject rcdNoTripNode)
    {
        Log.Debug("Filling RCD No Trip");
        profile.RCDNoTrip = rcdNoTripNode.ParseRCDNoTrip();
    }

    static void FillRCDPulse(this Profile profile, JsonObject rcdPulseNode)
    {
        Log.Debug("Filling RCD Pulse");
        profile.RCDPulse = rcdPulseNode.ParseRCDPulse();
    }

    static void FillRCDRamp(this Profile profile, JsonObject rcdRampNode)
    {
        Log.Debug("Filling RCD Ramp");
        profile.RCDRamp = rcdRampNode.ParseRCDRamp();
    }

    static void FillLoopImpedance(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Loop Impedance");
        profile.LoopImpedance = jsonObject.ParseLoopImpedance();
    }

    static void FillLineImpedance(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Line Impedance");
        profile.LineImpedance = jsonObject.ParseLineImpedance();
    }

    /// <summary>
    /// Socket and clamp share one "Power" object; their keys stay apart through the suffixes and
    /// network ids used in PowerExtensions.
    /// </summary>
    static void FillPower(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Power (socket)");
        profile.PowerSocket = jsonObject.ParsePowerSocket();

        Log.Debug("Filling Power (clamp)");
        profile.PowerClamp = jsonObject.ParsePowerClamp();
    }

    static void FillPowerAndLeakage(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Power and Leakage");

        profile.PowerAndLeakage = jsonObject.ParsePowerAndLeakage();
    }

    static void FillTouchLeakage(this Profile profile, JsonObject touchLeakageNode)
    {
        Log.Debug("Filling Touch Leakage (socket)");
        profile.TouchLeakageSocket = touchLeakageNode.ParseTouchLeakageSocket();

        Log.Debug("Filling Touch Leakage (tripod)");
        profile.TouchLeakageTripod = touchLeakageNode.ParseTouchLeakageTripod();
    }

    /// <summary>
    /// Both direct-leakage variants, socket and clamp, are parsed from the shared "Leakage" object.
    /// </summary>
    static void FillLeakageDirect(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Leakage Direct (socket)");
        profile.LeakageDirectSocket = jsonObject.ParseLeakageDirectSocket();

        Log.Debug("Filling Leakage Direct (clamp)");
        profile.LeakageDirectClamp = jsonObject.ParseLeakageDirectClamp();
    }

    static void FillLeakageDifferential(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Leakage Differential (socket)");
        profile.LeakageDifferentialSocket = jsonObject.ParseLeakageDifferentialSocket();

        Log.Debug("Filling Leakage Differential (clamp)");
        profile.LeakageDifferentialClamp = jsonObject.ParseLeakageDifferentialClamp();
    }

    static void FillLeakageSubstitution(this Profile profile, JsonObject jsonObject)
    {
        Log.Debug("Filling Leakage Substitution");
        profile.LeakageSubstitution = jsonObject.ParseLeakageSubstitution();
    }

    /// <summary>
    /// Socket and tripod discharge settings both come from the one "Discharge" object.
    /// </summary>
    static void FillDischarge(this Profile profile, JsonObject dischargeNode)
    {
        Log.Debug("Filling Discharge (socket)");
        profile.DischargeSocket = dischargeNode.ParseDischargeSocket();


        Log.Debug("Filling Discharge (tripod)");
        profile.DischargeTripod = dischargeNode.ParseDischargeTripod();
    }

    /// <summary>
    /// Fed from the "Setup" section, and the first filler FillProfile runs.
    /// </summary>
    static void FillPreferences(this Profile profile, JsonObject preferencesNode)
    {
        Log.Debug("Filling Preferences");
        profile.Preferences = preferencesNode.ParseProfilePreferences();
    }
}
