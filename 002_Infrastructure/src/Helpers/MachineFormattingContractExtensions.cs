/*
 * Translates between domain enums, optional measurements and durations and the text labels read
 * from and written to .fcsv test data. For each enum, a ToNormalized writer and a Parse reader
 * share one label table, so a value written by one is read back by the other. Each throws
 * ArgumentException for anything outside its table. Absent optional values are read from "OFF", an
 * empty string or text starting with "---", and are written back as "OFF". Numbers are read by
 * stripping everything but digits, dots and minus signs and parsing with invariant culture. They
 * are written with a bounded number of decimals plus a unit.
 */
using Common;
using Domain.Languages;
using Domain.Models.History;
using Domain.Models.Profiles.SharedTypes;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Infrastructure.Helpers;

/// <summary>
/// Holds only static extension methods, and the private overloads are building blocks for the
/// public ones. Callers must pick the parser by field, because some labels such as "100 mA",
/// "Socket" or "Ik" appear in more than one table. GetSenseIfApplicableFor reads the sense from
/// "Sense", "Supply" or "Test Type" for exactly the six test families that ParseSingleTestType
/// needs a sense for, and returns null for every other test type.
/// </summary>
public static class MachineFormattingContractExtensions
{
    /// <summary>
    /// Used for every number parse and format, so the decimal separator is read and written as '.'
    /// regardless of the machine's regional settings.
    /// </summary>
    private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
    /// <summary>
    /// Matches each character that is not a digit, '.' or '-', so replacing matches with nothing
    /// leaves only the numeric part: "12.5 mA" becomes "12.5" and "-0.3 V" becomes "-0.3". A unit
    /// prefix is removed together with the unit, so no scaling is applied.
    /// </summary>
    private static readonly Regex NumberOnlyRegex = new("[^0-9.-]", RegexOptions.Compiled);

    /// <summary>
    /// Flag text for true and for a present optional value; ToOptionFlag writes it and
    /// ParseOptionFlag reads it.
    /// </summary>
    private const string OptionOn = "ON";
    /// <summary>
    /// Flag text for false and the marker for an absent optional value. The ToValueOrOff-based
    /// writers emit it for Nothing, and IsOffOrUndefined treats it as absent when reading.
    /// </summary>
    private const string OptionOff = "OFF";
    /// <summary>
    /// Any value starting with this text is read as absent, so "---" and longer dash runs give
    /// Nothing instead of reaching the number parser.
    /// </summary>
    private const string UndefinedPrefix = "---";

    // ========================================================================
    // Stop Criterion Type
    // ========================================================================

    public static string ToNormalized(this StopCriterionType stopCriterionType) => stopCriterionType switch
    {
        StopCriterionType.Timer => "Timer",
        StopCriterionType.Manual => "Manual",
        StopCriterionType.Automatic => "Automatic",
        _ => throw new ArgumentException(nameof(stopCriterionType)),
    };

    /// <summary>
    /// Exact, case-sensitive match against the labels ToNormalized writes, so "timer" or " Timer"
    /// throws ArgumentException. A null value falls through to the same throw, because constant
    /// string patterns never match null.
    /// </summary>
    public static StopCriterionType ParseStopCriterion(this string value) => value switch
    {
        "Timer" => StopCriterionType.Timer,
        "Manual" => StopCriterionType.Manual,
        "Automatic" => StopCriterionType.Automatic,
        _ => throw new ArgumentException($"Value '{value}' is not a valid stop criterion type."),
    };

    // ========================================================================
    // Sense Type
    // ========================================================================

    public static string ToNormalized(this SenseType senseType) => senseType switch
    {
        SenseType.External => "External",
        SenseType.Socket => "Socket",
        SenseType.Clamp => "Clamp",
        SenseType.Tripod => "Tripod",
        _ => throw new ArgumentException(nameof(senseType)),
    };

    /// <summary>
    /// Inverse of the SenseType writer above. The labels "Socket" and "Tripod" also appear in the
    /// discharge measure type table, so the caller's field decides which enum results.
    /// </summary>
    public static SenseType ParseSenseType(this string value) => value switch
    {
        "External" => SenseType.External,
        "Socket" => SenseType.Socket,
        "Clamp" => SenseType.Clamp,
        "Tripod" => SenseType.Tripod,
        _ => throw new ArgumentException($"Value '{value}' is not a valid sense type."),
    };

    // ========================================================================
    // Wires Section
    // ========================================================================

    public static string ToNormalized(this WiresSection wiresSection) => wiresSection switch
    {
        WiresSection._0_5mm => "0.5",
        WiresSection._0_75mm => "0.75",
        WiresSection._1mm => "1",
        WiresSection._1_5mm => "1.5",
        WiresSection._2_5mm => "2.5",
        WiresSection._4mm => "4",
        WiresSection._6mmAndUp => ">=6",
        _ => throw new ArgumentException(nameof(wiresSection)),
    };

    /// <summary>
    /// Returns Nothing for "OFF", empty or "---"-prefixed text, and otherwise requires an exact
    /// label. For example, "1.5" gives _1_5mm, while "1.5 mm" throws ArgumentException from the
    /// private parser.
    /// </summary>
    public static Maybe<WiresSection> ParseOptionalWiresSection(this string value)
    {
        // The absence check runs first, so the private table parser never sees "OFF"; that parser
        // would throw for it if called directly.
        return value.IsOffOrUndefined()
            ? Maybe<WiresSection>.Nothing
            : Maybe<WiresSection>.From(value.ParseWiresSection());
    }

    /// <summary>
    /// Labels are section numbers without a unit. "&gt;=6" is matched literally, not compared
    /// numerically, so "6" or "10" throw.
    /// </summary>
    private static WiresSection ParseWiresSection(this string value) => value switch
    {
        "0.5" => WiresSection._0_5mm,
        "0.75" => WiresSection._0_75mm,
        "1" => WiresSection._1mm,
        "1.5" => WiresSection._1_5mm,
        "2.5" => WiresSection._2_5mm,
        "4" => WiresSection._4mm,
        ">=6" => WiresSection._6mmAndUp,
        _ => throw new ArgumentException($"Value '{value}' is not a valid wire section."),
    };

    // ========================================================================
    // Wire Type
    // ========================================================================

    public static string ToNormalized(this WireType wireType) => wireType switch
    {
        WireType.TwoWires => "2 Wires",
        WireType.FourWires => "4 Wires",
        _ => throw new ArgumentException(nameof(wireType)),
    };

    /// <summary>
    /// Labels include the space and capital W that the WireType writer emits, so "2 wires" or
    /// "2Wires" throw.
    /// </summary>
    public static WireType ParseWireType(this string value) => value switch
    {
        "2 Wires" => WireType.TwoWires,
        "4 Wires" => WireType.FourWires,
        _ => throw new ArgumentException($"Value '{value}' is not a valid wire type."),
    };

    // ========================================================================
    // Nominal Current
    // ========================================================================

    public static string ToNormalized(this NominalCurrent nominalCurrent) => nominalCurrent switch
    {
        NominalCurrent._100mA => "100 mA",
        NominalCurrent._200mA => "200 mA",
        NominalCurrent._10A => "10 A",
        NominalCurrent._25A => "25 A",
        _ => throw new ArgumentException(nameof(nominalCurrent)),
    };

    /// <summary>
    /// Reads the labels the NominalCurrent writer emits. The unit is part of the label, so "0.1 A"
    /// throws even though it equals 100 mA.
    /// </summary>
    public static NominalCurrent ParseNominalCurrent(this string value) => value switch
    {
        "100 mA" => NominalCurrent._100mA,
        "200 mA" => NominalCurrent._200mA,
        "10 A" => NominalCurrent._10A,
        "25 A" => NominalCurrent._25A,
        _ => throw new ArgumentException($"Value '{value}' is not a valid resistance threashold (Iout)."),
    };

    // ========================================================================
    // Signal Form
    // ========================================================================

    public static string ToNormalized(this SignalForm signalForm) => signalForm switch
    {
        SignalForm.ACPlusMinus => "AC+/-",
        SignalForm.ACMinusPlus => "AC-/+",
        SignalForm.HalfwavePlus => "HW+",
        SignalForm.HalfwaveMinus => "HW-",
        SignalForm.DCPlus => "DC+",
        SignalForm.DCMinus => "DC-",
        _ => throw new ArgumentException(nameof(signalForm)),
    };

    /// <summary>
    /// Signs are part of the label: "AC+/-" and "AC-/+" give different values, and "HW+" and "HW-"
    /// are the half-wave forms.
    /// </summary>
    public static SignalForm ParseSignalForm(this string value) => value switch
    {
        "AC+/-" => SignalForm.ACPlusMinus,
        "AC-/+" => SignalForm.ACMinusPlus,
        "HW+" => SignalForm.HalfwavePlus,
        "HW-" => SignalForm.HalfwaveMinus,
        "DC+" => SignalForm.DCPlus,
        "DC-" => SignalForm.DCMinus,
        _ => throw new ArgumentException($"Value '{value}' is not a valid signal form (I Form)."),
    };

    // ========================================================================
    // RCD Tripping Current
    // ========================================================================

    public static string ToNormalized(this RCDTrippingCurrent rcdTrippingCurrent) => rcdTrippingCurrent switch
    {
        RCDTrippingCurrent.UserDefined => "Ivar",
        RCDTrippingCurrent._10mA => "10 mA",
        RCDTrippingCurrent._30mA => "30 mA",
        RCDTrippingCurrent._100mA => "100 mA",
        RCDTrippingCurrent._300mA => "300 mA",
        RCDTrippingCurrent._500mA => "500 mA",
        RCDTrippingCurrent._1000mA => "1000 mA",
        _ => throw new ArgumentException(nameof(rcdTrippingCurrent)),
    };

    /// <summary>
    /// "Ivar" gives UserDefined and is the only label without a number. The other labels carry the
    /// mA unit exactly as the writer emits it.
    /// </summary>
    public static RCDTrippingCurrent ParseRCDTrippingCurrent(this string value) => value switch
    {
        "Ivar" => RCDTrippingCurrent.UserDefined,
        "10 mA" => RCDTrippingCurrent._10mA,
        "30 mA" => RCDTrippingCurrent._30mA,
        "100 mA" => RCDTrippingCurrent._100mA,
        "300 mA" => RCDTrippingCurrent._300mA,
        "500 mA" => RCDTrippingCurrent._500mA,
        "1000 mA" => RCDTrippingCurrent._1000mA,
        _ => throw new ArgumentException($"Value '{value}' is not a valid RCD tripping current (Idn Selection)."),
    };

    // ========================================================================
    // RCD Type
    // ========================================================================

    public static string ToNormalized(this RcdType rcdType) => rcdType switch
    {
        RcdType.A => "A",
        RcdType.AC => "AC",
        RcdType.B => "B",
        _ => throw new ArgumentException(nameof(rcdType)),
    };

    /// <summary>
    /// Matched whole and case-sensitively, so "AC" is never confused with "A", and "ac" throws.
    /// </summary>
    public static RcdType ParseRcdType(this string value) => value switch
    {
        "A" => RcdType.A,
        "AC" => RcdType.AC,
        "B" => RcdType.B,
        _ => throw new ArgumentException($"Value '{value}' is not a valid RCD type."),
    };

    // ========================================================================
    // RCD Time Delay
    // ========================================================================

    public static string ToNormalized(this RcdTimeDelay rcdTimeDelay) => rcdTimeDelay switch
    {
        RcdTimeDelay.S => "S",
        RcdTimeDelay.G => "G",
        _ => throw new ArgumentException(nameof(rcdTimeDelay)),
    };

    /// <summary>
    /// Only two single-letter labels exist. Arm order does not matter, because each pattern is an
    /// exact string match.
    /// </summary>
    public static RcdTimeDelay ParseRcdTimeDelay(this string value) => value switch
    {
        "G" => RcdTimeDelay.G,
        "S" => RcdTimeDelay.S,
        _ => throw new ArgumentException($"Value '{value}' is not a valid RCD time delay."),
    };

    // ========================================================================
    // Fault Voltage Limit
    // ========================================================================

    public static string ToNormalized(this FaultVoltageLimit faultVoltageLimit) => faultVoltageLimit switch
    {
        FaultVoltageLimit._25V => "25 V",
        FaultVoltageLimit._50V => "50 V",
        FaultVoltageLimit._65V => "65 V",
        _ => throw new ArgumentException(nameof(faultVoltageLimit)),
    };

    /// <summary>
    /// Labels keep the space before V, matching the FaultVoltageLimit writer, so "50V" throws.
    /// </summary>
    public static FaultVoltageLimit ParseFaultVoltageLimit(this string value) => value switch
    {
        "25 V" => FaultVoltageLimit._25V,
        "50 V" => FaultVoltageLimit._50V,
        "65 V" => FaultVoltageLimit._65V,
        _ => throw new ArgumentException($"Value '{value}' is not a valid fault voltage limit."),
    };

    // ========================================================================
    // Nominal Voltage
    // ========================================================================

    public static string ToNormalized(this NominalVoltage nominalVoltage) => nominalVoltage switch
    {
        NominalVoltage._100V => "100 V",
        NominalVoltage._250V => "250 V",
        NominalVoltage._500V => "500 V",
        NominalVoltage._1000V => "1000 V",
        _ => throw new ArgumentException(nameof(nominalVoltage)),
    };

    /// <summary>
    /// Uses the same label style as the fault voltage table, with a space before V, and accepts
    /// only the four listed voltages.
    /// </summary>
    public static NominalVoltage ParseNominalVoltage(this string value) => value switch
    {
        "100 V" => NominalVoltage._100V,
        "250 V" => NominalVoltage._250V,
        "500 V" => NominalVoltage._500V,
        "1000 V" => NominalVoltage._1000V,
        _ => throw new ArgumentException($"Value '{value}' is not a valid nominal voltage."),
    };

    // ========================================================================
    // RCD No Trip Duration
    // ========================================================================

    public static string ToNormalized(this RCDNoTripDuration rCDNoTripDuration) => rCDNoTripDuration switch
    {
        RCDNoTripDuration.OneSecond => "1000 ms",
        RCDNoTripDuration.TwoSeconds => "2000 ms",
        _ => throw new ArgumentException(nameof(rCDNoTripDuration)),
    };

    /// <summary>
    /// Durations are labelled in milliseconds: "1000 ms" gives OneSecond and "2000 ms" gives
    /// TwoSeconds, while "1 s" throws.
    /// </summary>
    public static RCDNoTripDuration ParseRCDNoTripDuration(this string value) => value switch
    {
        "1000 ms" => RCDNoTripDuration.OneSecond,
        "2000 ms" => RCDNoTripDuration.TwoSeconds,
        _ => throw new ArgumentException($"Value '{value}' is not a valid RCD no trip duration."),
    };

    // ========================================================================
    // Language
    // ========================================================================

    public static string ToNormalized(this Language language) => language switch
    {
        Language.English => "English",
        Language.French => "French",
        Language.German => "German",
        Language.Bulgarian => "Bulgarian",
        Language.Italian => "Italian",
        Language.Spanish => "Spanish",
        Language.Swedish => "Swedish",
        Language.Finnish => "Finnish",
        Language.Dutch => "Dutch",
        Language.Polish => "Polish",
        Language.Czech => "Czech",
        Language.Romanian => "Romanian",
        Language.Turkish => "Turkish",
        Language.Vietnamese => "Vietnamese",
        Language.Russian => "Russian",
        Language.Chinese => "Chinese",
        Language.Thai => "Thai",
        _ => throw new ArgumentException(nameof(language)),
    };

    /// <summary>
    /// Bulgarian is read here and written back by ToNormalized with the same label.
    /// </summary>
    public static Language ParseLanguage(this string value) => value switch
    {
        "English" => Language.English,
        "French" => Language.French,
        "German" => Language.German,
        "Bulgarian" => Language.Bulgarian, // Mistake from I500 Autocid, it should emit "Bulgaria" instead of "Bulgarian".
        "Italian" => Language.Italian,
        "Spanish" => Language.Spanish,
        "Swedish" => Language.Swedish,
        "Finnish" => Language.Finnish,
        "Dutch" => Language.Dutch,
        "Polish" => Language.Polish,
        "Czech" => Language.Czech,
        "Romanian" => Language.Romanian,
        "Turkish" => Language.Turkish,
        "Vietnamese" => Language.Vietnamese,
        "Russian" => Language.Russian,
        "Chinese" => Language.Chinese,
        "Thai" => Language.Thai,
        _ => throw new ArgumentException($"Value '{value}' is not a valid language."),
    };

    // ========================================================================
    // Date Format
    // ========================================================================

    public static string ToNormalized(this DateFormat dateFormat) => dateFormat switch
    {
        DateFormat.DayMonthYear => "dd/MM/yyyy",
        DateFormat.MonthDayYear => "MM/dd/yyyy",
        DateFormat.YearMonthDay => "yyyy-MM-dd",
        _ => throw new ArgumentException(nameof(dateFormat)),
    };

    /// <summary>
    /// The labels are date pattern strings compared as plain text. No date is parsed here, and any
    /// other pattern text throws.
    /// </summary>
    public static DateFormat ParseDateFormat(this string value) => value switch
    {
        "dd/MM/yyyy" => DateFormat.DayMonthYear,
        "MM/dd/yyyy" => DateFormat.MonthDayYear,
        "yyyy-MM-dd" => DateFormat.YearMonthDay,
        _ => throw new ArgumentException($"Value '{value}' is not a valid date format."),
    };

    // ========================================================================
    // Time Format
    // ========================================================================

    public static string ToNormalized(this TimeFormat timeFormat) => timeFormat switch
    {
        TimeFormat.AM_PM => "12h",
        TimeFormat._24h => "24h",
        _ => throw new ArgumentException(nameof(timeFormat)),
    };

    /// <summary>
    /// "12h" maps to AM_PM and "24h" maps to _24h, the same two labels the writer uses.
    /// </summary>
    public static TimeFormat ParseTimeFormat(this string value) => value switch
    {
        "12h" => TimeFormat.AM_PM,
        "24h" => TimeFormat._24h,
        _ => throw new ArgumentException($"Value '{value}' is not a valid time format."),
    };

    // ========================================================================
    // Screen Layout
    // ========================================================================

    public static string ToNormalized(this ScreenLayout screenLayout) => screenLayout switch
    {
        ScreenLayout.Detailed => "Detailed",
        ScreenLayout.Abridged => "Abridged",
        _ => throw new ArgumentException(nameof(screenLayout)),
    };

    /// <summary>
    /// Exact match on the two layout labels; anything else, including a different capitalisation,
    /// throws ArgumentException.
    /// </summary>
    public static ScreenLayout ParseScreenLayout(this string value) => value switch
    {
        "Detailed" => ScreenLayout.Detailed,
        "Abridged" => ScreenLayout.Abridged,
        _ => throw new ArgumentException($"Value '{value}' is not a valid screen layout."),
    };

    // ========================================================================
    // Current Factor
    // ========================================================================

    public static string ToNormalized(this CurrentFactor currentFactor) => currentFactor switch
    {
        CurrentFactor.x1 => "x1",
        CurrentFactor.x2 => "x2",
        CurrentFactor.x4 => "x4",
        CurrentFactor.x5 => "x5",
        CurrentFactor.x10 => "x10",
        _ => throw new ArgumentException(nameof(currentFactor)),
    };

    /// <summary>
    /// Labels use a lowercase 'x' prefix, so "X2" or a bare "2" throw.
    /// </summary>
    public static CurrentFactor ParseCurrentFactor(this string value) => value switch
    {
        "x1" => CurrentFactor.x1,
        "x2" => CurrentFactor.x2,
        "x4" => CurrentFactor.x4,
        "x5" => CurrentFactor.x5,
        "x10" => CurrentFactor.x10,
        _ => throw new ArgumentException($"Value '{value}' is not a valid current factor."),
    };

    // ========================================================================
    // Discharge Voltage
    // ========================================================================

    public static string ToNormalized(this DischargeVoltage dischargeVoltage) => dischargeVoltage switch
    {
        DischargeVoltage._34V => "34 V",
        DischargeVoltage._60V => "60 V",
        DischargeVoltage._120V => "120 V",
        _ => throw new ArgumentException(nameof(dischargeVoltage)),
    };

    /// <summary>
    /// Labels carry the V unit after a space, as the DischargeVoltage writer emits them.
    /// </summary>
    public static DischargeVoltage ParseDischargeVoltage(this string value) => value switch
    {
        "34 V" => DischargeVoltage._34V,
        "60 V" => DischargeVoltage._60V,
        "120 V" => DischargeVoltage._120V,
        _ => throw new ArgumentException($"Value '{value}' is not a valid discharge voltage."),
    };

    // ========================================================================
    // Discharge Measure Type
    // ========================================================================

    public static string ToNormalized(this DischargeMeasureType dischargeMeasureType) => dischargeMeasureType switch
    {
        DischargeMeasureType.Socket => "Socket",
        DischargeMeasureType.Tripod => "Tripod",
        _ => throw new ArgumentException(nameof(dischargeMeasureType)),
    };

    /// <summary>
    /// Reuses the "Socket" and "Tripod" labels of the sense table but returns the discharge enum,
    /// so the caller decides which parser applies.
    /// </summary>
    public static DischargeMeasureType ParseDischargeMeasureType(this string value) => value switch
    {
        "Socket" => DischargeMeasureType.Socket,
        "Tripod" => DischargeMeasureType.Tripod,
        _ => throw new ArgumentException($"Value '{value}' is not a valid discharge measure type."),
    };

    // ========================================================================
    // Touch Leakage Standard
    // ========================================================================

    public static string ToNormalized(this TouchLeakageStandard touchLeakageStandard) => touchLeakageStandard switch
    {
        TouchLeakageStandard.Unweighted => "Unweighted",
        TouchLeakageStandard.WeightedPerception => "Weighted perception",
        TouchLeakageStandard.WeightedLetGo => "Weighted let-go",
        TouchLeakageStandard.WeightedForHighFrequency => "Weighted for high frequency",
        TouchLeakageStandard.WeldingCircuit => "Welding circuit",
        _ => throw new ArgumentException(nameof(touchLeakageStandard)),
    };

    /// <summary>
    /// ToNormalized writes mixed case such as "Weighted let-go", which lowercases to the matching
    /// arm, so written values read back. The error message shows the input as received. A null
    /// value throws NullReferenceException from ToLowerInvariant rather than ArgumentException.
    /// </summary>
    public static TouchLeakageStandard ParseTouchLeakageStandard(this string value)
    {
        // Case insensitive because of data inconsistency in I500 Autocid.
        // For instance: "Weighted Perception" instead of "Weighted perception"
        return value.ToLowerInvariant() switch
        {
            "unweighted" => TouchLeakageStandard.Unweighted,
            "weighted perception" => TouchLeakageStandard.WeightedPerception,
            "weighted let-go" => TouchLeakageStandard.WeightedLetGo,
            "weighted for high frequency" => TouchLeakageStandard.WeightedForHighFrequency,
            "welding circuit" => TouchLeakageStandard.WeldingCircuit,
            _ => throw new ArgumentException($"Value '{value}' is not a valid touch leakage standard."),
        };
    }

    // ========================================================================
    // Electrical Network
    // ========================================================================

    public static string ToNormalized(this ElectricalNetwork electricalNetwork) => electricalNetwork switch
    {
        ElectricalNetwork.SinglePhase => "Single Phase",
        ElectricalNetwork.ThreePhase => "Three Phase",
        _ => throw new ArgumentException(nameof(electricalNetwork)),
    };

    /// <summary>
    /// Reads "Single Phase" and "Three Phase" with capitalised words and one space, matching the
    /// writer.
    /// </summary>
    public static ElectricalNetwork ParseElectricalNetwork(this string value) => value switch
    {
        "Single Phase" => ElectricalNetwork.SinglePhase,
        "Three Phase" => ElectricalNetwork.ThreePhase,
        _ => throw new ArgumentException($"Value '{value}' is not a valid electrical network type."),
    };

    // ========================================================================
    // Loop Impedance Limit Selection
    // ========================================================================

    public static string ToNormalized(this Maybe<LoopImpedanceLimitSelection> maybe)
        => maybe.HasValue ? maybe.Value.ToNormalized() : OptionOff;

    /// <summary>
    /// Private because the public entry point takes a Maybe and writes "OFF" for Nothing, so only a
    /// present value reaches this table.
    /// </summary>
    private static string ToNormalized(this LoopImpedanceLimitSelection loopImpedanceLimitSelection) => loopImpedanceLimitSelection switch
    {
        LoopImpedanceLimitSelection.Zs => "Zs",
        LoopImpedanceLimitSelection.Ik => "Ik",
        LoopImpedanceLimitSelection.Isc => "Isc",
        _ => throw new ArgumentException(nameof(loopImpedanceLimitSelection)),
    };

    /// <summary>
    /// Inverse of the Maybe writer above: "OFF" gives Nothing, "Zs", "Ik" or "Isc" give a present
    /// value, and any other text throws ArgumentException.
    /// </summary>
    public static Maybe<LoopImpedanceLimitSelection> ParseOptionalLoopImpedanceLimitSelection(this string value)
        => value.IsOffOrUndefined()
                ? Maybe<LoopImpedanceLimitSelection>.Nothing
                : Maybe<LoopImpedanceLimitSelection>.From(value.ParseLoopImpedanceLimitSelection());

    /// <summary>
    /// Reached only with text already known not to be off or undefined. "Zi" belongs to the line
    /// table and throws here.
    /// </summary>
    private static LoopImpedanceLimitSelection ParseLoopImpedanceLimitSelection(this string value) => value switch
    {
        "Zs" => LoopImpedanceLimitSelection.Zs,
        "Ik" => LoopImpedanceLimitSelection.Ik,
        "Isc" => LoopImpedanceLimitSelection.Isc,
        _ => throw new ArgumentException($"Value '{value}' is not a valid impedance loop limit selection."),
    };

    // ========================================================================
    // Line Impedance Limit Selection
    // ========================================================================

    public static string ToNormalized(this Maybe<LineImpedanceLimitSelection> maybe)
        => maybe.HasValue ? maybe.Value.ToNormalized() : OptionOff;

    /// <summary>
    /// Same shape as the loop table but with "Zi" instead of "Zs". "Ik" and "Isc" appear in both
    /// tables, so the field decides the enum.
    /// </summary>
    private static string ToNormalized(this LineImpedanceLimitSelection lineImpedanceLimitSelection) => lineImpedanceLimitSelection switch
    {
        LineImpedanceLimitSelection.Zi => "Zi",
        LineImpedanceLimitSelection.Ik => "Ik",
        LineImpedanceLimitSelection.Isc => "Isc",
        _ => throw new ArgumentException(nameof(lineImpedanceLimitSelection)),
    };

    /// <summary>
    /// Checks for absence first, then requires an exact label match. It mirrors the Maybe-taking
    /// writer above, which emits "OFF" for Nothing.
    /// </summary>
    public static Maybe<LineImpedanceLimitSelection> ParseOptionalLineImpedanceLimitSelection(this string value)
        => value.IsOffOrUndefined()
                ? Maybe<LineImpedanceLimitSelection>.Nothing
                : Maybe<LineImpedanceLimitSelection>.From(value.ParseLineImpedanceLimitSelection());

    /// <summary>
    /// "Zs" belongs to the loop table and throws here.
    /// </summary>
    private static LineImpedanceLimitSelection ParseLineImpedanceLimitSelection(this string value) => value switch
    {
        "Zi" => LineImpedanceLimitSelection.Zi,
        "Ik" => LineImpedanceLimitSelection.Ik,
        "Isc" => LineImpedanceLimitSelection.Isc,
        _ => throw new ArgumentException($"Value '{value}' is not a valid impedance line limit selection."),
    };

    // ========================================================================
    // Test Current
    // ========================================================================

    public static string ToNormalized(this TestCurrent testCurrent) => testCurrent switch
    {
        TestCurrent.Trip => "Trip",
        TestCurrent.NoTrip => "No Trip",
        _ => throw new ArgumentException(nameof(testCurrent)),
    };

    /// <summary>
    /// "No Trip" needs the space and the capital T, as written by the TestCurrent writer.
    /// </summary>
    public static TestCurrent ParseTestCurrent(this string value) => value switch
    {
        "Trip" => TestCurrent.Trip,
        "No Trip" => TestCurrent.NoTrip,
        _ => throw new ArgumentException($"Value '{value}' is not a valid test current."),
    };

    // ========================================================================
    // Lead Compensation usage
    // ========================================================================

    public static string ToNormalized(this LeadCompensationUsage leadCompensationUsage) => leadCompensationUsage switch
    {
        LeadCompensationUsage.Default => "Default",
        LeadCompensationUsage.UserDefined => "User Defined",
        _ => throw new ArgumentException(nameof(leadCompensationUsage)),
    };

    /// <summary>
    /// "User Defined" is two words with a space, so "UserDefined" throws.
    /// </summary>
    public static LeadCompensationUsage ParseLeadCompensationUsage(this string value) => value switch
    {
        "Default" => LeadCompensationUsage.Default,
        "User Defined" => LeadCompensationUsage.UserDefined,
        _ => throw new ArgumentException($"Value '{value}' is not a valid lead compensation usage."),
    };

    // ========================================================================
    // Measurement title
    // ========================================================================

    // Converts the string typed contained in every .fcsv test
    // into a MeasureType enum.
    public static MeasureType ParseMeasureType(this string value) => value switch
    {
        "Test" => MeasureType.SingleTest,
        "Visual Inspection" => MeasureType.VisualInspection,
        "Sequence" => MeasureType.AutomaticScript,
        _ => throw new ArgumentException($"Value '{value}' is not a valid measure type.")
    };

    // Converts the string typed contained in every .fcsv test
    // into a (SingleTestType, Sense?) pair.
    public static SingleTestType ParseSingleTestType(this string testType, string? sense = null)
    {
        // Builds the exception for every failing arm without throwing it itself. A null sense is
        // reported as "(with no sense)", and otherwise the sense is quoted, as in "Test 'Power'
        // with sense 'Tripod' is not a valid single test type."
        ArgumentException InvalidSingleTestType(string i, string? m) => new(
            $"Test '{i}' " + (m is null ? "(with no sense)" : $"with sense '{m}'") + " is not a valid single test type.");

        // Six test families need a sense to pick the variant and throw if the sense is null or
        // unlisted. For example, "Continuity" with "Socket" gives ContinuitySocket, while
        // "Continuity" alone throws; leakage variants use compound senses such as "Clamp
        // Differential". The remaining test types ignore the sense, so any value, including null,
        // is accepted for them.
        return testType switch
        {
            "Continuity" => sense switch
            {
                "Socket" => SingleTestType.ContinuitySocket,
                "External" => SingleTestType.ContinuityExternal,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Insulation" => sense switch
            {
                "Socket" => SingleTestType.InsulationSocket,
                "External" => SingleTestType.InsulationExternal,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Power" => sense switch
            {
                "Socket" => SingleTestType.PowerSocket,
                "Clamp" => SingleTestType.PowerClamp,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Leakage" => sense switch
            {
                "Socket Direct" => SingleTestType.LeakageDirectSocket,
                "Clamp Direct" => SingleTestType.LeakageDirectClamp,
                "Socket Differential" => SingleTestType.LeakageDifferentialSocket,
                "Clamp Differential" => SingleTestType.LeakageDifferentialClamp,
                "Substitution" => SingleTestType.LeakageSubstitution,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Touch Leakage" => sense switch
            {
                "Socket" => SingleTestType.TouchLeakageSocket,
                "Tripod" => SingleTestType.TouchLeakageTripod,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Discharge" => sense switch
            {
                "Socket" => SingleTestType.DischargeSocket,
                "Tripod" => SingleTestType.DischargeTripod,
                _ => throw InvalidSingleTestType(testType, sense)
            },
            "Dielectric Single Voltage" => SingleTestType.DielectricSingleVoltage,
            "Dielectric Ramp" => SingleTestType.DielectricRamp,
            "RCD No Trip" => SingleTestType.RCDNoTrip,
            "RCD Pulse" => SingleTestType.RCDPulse,
            "RCD Ramp" => SingleTestType.RCDRamp,
            "Loop Impedance" => SingleTestType.LoopImpedance,
            "Line Impedance" => SingleTestType.LineImpedance,
            "Power and Leakage" => SingleTestType.PowerAndLeakage,
            "Phase Rotation" => SingleTestType.PhaseRotation,
            _ => throw InvalidSingleTestType(testType, sense)
        };
    }

    /// <summary>
    /// Writes only the test family label, so the sense is lost: ContinuitySocket and
    /// ContinuityExternal both give "Continuity". Reading it back through ParseSingleTestType needs
    /// the sense supplied separately. Values outside the listed ones throw ArgumentException with
    /// the parameter name as message.
    /// </summary>
    public static string ToNormalized(this SingleTestType singleTestType) => singleTestType switch
    {
        SingleTestType.ContinuityExternal
        or SingleTestType.ContinuitySocket => "Continuity",

        SingleTestType.InsulationExternal
        or SingleTestType.InsulationSocket => "Insulation",

        SingleTestType.DielectricSingleVoltage => "Dielectric Single Voltage",

        SingleTestType.DielectricRamp => "Dielectric Ramp",

        SingleTestType.RCDNoTrip => "RCD No Trip",

        SingleTestType.RCDPulse => "RCD Pulse",

        SingleTestType.RCDRamp => "RCD Ramp",

        SingleTestType.LoopImpedance => "Loop Impedance",

        SingleTestType.LineImpedance => "Line Impedance",

        SingleTestType.PowerSocket
        or SingleTestType.PowerClamp => "Power",

        SingleTestType.PowerAndLeakage => "Power and Leakage",

        SingleTestType.LeakageDirectSocket
        or SingleTestType.LeakageDirectClamp
        or SingleTestType.LeakageDifferentialSocket
        or SingleTestType.LeakageDifferentialClamp
        or SingleTestType.LeakageSubstitution => "Leakage",

        SingleTestType.TouchLeakageSocket
        or SingleTestType.TouchLeakageTripod => "Touch Leakage",

        SingleTestType.DischargeSocket
        or SingleTestType.DischargeTripod => "Discharge",

        SingleTestType.PhaseRotation => "Phase Rotation",
        _ => throw new ArgumentException(nameof(singleTestType)),
    };

    // Converts the string typed contained in every .fcsv test
    // into a MeasureStatus enum.
    public static MeasureStatus ParseMeasureStatus(this string value) => value switch
    {
        "N/A" => MeasureStatus.NotApplicable,
        "Not performed" => MeasureStatus.NotPerformed,
        "Aborted" => MeasureStatus.Aborted,
        "Failed" => MeasureStatus.Failed,
        "Performed" => MeasureStatus.Performed,
        "Passed" or "Pass" => MeasureStatus.Success, // `Pass` for Phase Rotation.
        _ => throw new ArgumentException($"Value '{value}' is not a valid measure status.")
    };

    // ========================================================================
    // Maybe numeric value (`Maybe` in Domain.Models.Profiles,
    // property `int`, ...) parsing/formatting.
    // ========================================================================

    public static Maybe<T> ParseOptionalNumber<T>(this string value, Func<double, T>? transformer = default)
        where T : struct
    {
        // Absence is checked before any parsing, so "OFF", "" and "--- V" become Nothing and never
        // reach double.Parse. A null value throws NullReferenceException from this check.
        if (value.IsOffOrUndefined())
        {
            return Maybe<T>.Nothing;
        }

        // Units are stripped before parsing, so "230 V" gives 230. Text with no digits left, such
        // as "off" in lowercase, becomes empty and throws FormatException from double.Parse.
        var x = ParseNumber(value);
        // Without a transformer, the double is converted with Convert.ChangeType, which rounds to
        // the nearest integer when T is int (230.6 becomes 231). It throws OverflowException when
        // the number is outside the range of T.
        transformer ??= (number) => (T)Convert.ChangeType(number, typeof(T));
        return Maybe<T>.From(transformer(x));
    }

    /// <summary>
    /// Non-generic twin used by the unit readers below. Calls without a type argument bind here,
    /// because T of the generic overload cannot be inferred from the arguments.
    /// </summary>
    private static Maybe<double> ParseOptionalNumber(this string value, Func<double, double>? transformer = default)
    {
        if (value.IsOffOrUndefined())
        {
            return Maybe<double>.Nothing;
        }

        var x = ParseNumber(value);
        // When no transformer is given, the parsed double is returned unchanged, unit removed and
        // prefix ignored.
        return Maybe<double>.From(transformer != null ? transformer(x) : x);
    }

    /// <summary>
    /// Order matters: units and letters are removed first, and only the remaining digits, dots and
    /// minus signs are parsed with invariant culture. For example, "1.25 mA" gives 1.25.
    /// </summary>
    private static double ParseNumber(string value) => ParseDouble(RemoveUnit(value).Trim());

    /// <summary>
    /// Three absent markers are recognised: exactly "OFF", any text starting with "---", and the
    /// empty string. The match is case-sensitive, so "off" is treated as a value and fails later in
    /// number parsing.
    /// </summary>
    public static bool IsOffOrUndefined(this string value) => value == OptionOff || value.StartsWith(UndefinedPrefix) || value == string.Empty;

    /// <summary>
    /// Keeps the text unchanged when present, so callers get the raw label rather than a parsed
    /// value.
    /// </summary>
    public static Maybe<string> ParseOptionalValue(this string value) => value.IsOffOrUndefined()
                ? Maybe<string>.Nothing
                : Maybe<string>.From(value);

    // ========================================================================
    // Maybe: value <--> ON/OFF parsing/formatting
    // ========================================================================

    public static string ToOptionFlag<T>(this Maybe<T> maybe) => maybe.HasValue.ToOptionFlag();

    /// <summary>
    /// Used by the Maybe overload above, which writes "ON" for a present value and "OFF" for
    /// Nothing without formatting the value itself.
    /// </summary>
    public static string ToOptionFlag(this bool value) => value
            ? OptionOn
            : OptionOff;

    /// <summary>
    /// Strict and case-sensitive. Unlike the optional readers, empty or "---" text throws here
    /// instead of meaning false.
    /// </summary>
    public static bool ParseOptionFlag(this string value) => value switch
    {
        OptionOn => true,
        OptionOff => false,
        _ => throw new ArgumentException($"Value '{value}' is not a valid option flag (only {OptionOn} or {OptionOff} are valid)."),
    };

    /// <summary>
    /// Central writer for optional measurements: Nothing becomes "OFF", a present value goes
    /// through the formatter, and a null result from the formatter becomes an empty string.
    /// </summary>
    private static string ToValueOrOff<T>(this Maybe<T> maybe, Func<T, string> valueFormatter)
        => maybe.HasValue ? valueFormatter(maybe.Value) ?? "" : OptionOff;

    // ========================================================================
    // Numeric value <--> real double parsing/formatting.
    // ========================================================================

    private static double ParseDouble(string value) => double.Parse(value, InvariantCulture);

    /// <summary>
    /// Removes every character the regex matches, including spaces and letters, so the result holds
    /// only digits, dots and minus signs in their original order.
    /// </summary>
    private static string RemoveUnit(string value) => NumberOnlyRegex.Replace(value, "");

    // ========================================================================
    // Ohm measure
    // ========================================================================

    public static string ToOhm(this Maybe<double> maybeInOhm) => maybeInOhm.ToValueOrOff(
        (value) => maybeInOhm.Value.ToOhm(3, ""));

    /// <summary>
    /// Writes the value with up to maxPrecision decimals, then a space, the scale prefix and the
    /// unit symbol. With maxPrecision 3, 0.12345 is written as "0.123" before the space.
    /// </summary>
    private static string ToOhm(
        this double valueInOhm,
        int maxPrecision,
        string unitScale) => $"{valueInOhm.ToNumberWithFlexiblePrecision(maxPrecision)} {unitScale}O";

    /// <summary>
    /// Wraps a plain double in a Maybe so it shares the Maybe writer's three-decimal format.
    /// </summary>
    public static string ToOhm(this double valueInOhm) => Maybe<double>.From(valueInOhm).ToOhm();

    /// <summary>
    /// Reads an optional resistance as a plain double. The unit text is stripped and any scale
    /// prefix is ignored, so the number is taken as written.
    /// </summary>
    public static Maybe<double> ParseOhm(this string value) => value.ParseOptionalNumber();

    // ========================================================================
    // Volt measure
    // ========================================================================

    public static string ToVolt(this Maybe<int> maybeInVolt) => maybeInVolt.ToValueOrOff(
        (value) => $"{((double)value).ToNumberWithFlexiblePrecision(0)} V");

    /// <summary>
    /// Goes through the Maybe writer, which formats with zero decimals, so 230 gives "230 V".
    /// </summary>
    public static string ToVolt(this int value) => Maybe<int>.From(value).ToVolt();

    /// <summary>
    /// Keeps fractional volts, so "229.7 V" gives 229.7. It uses the generic overload with double,
    /// where the conversion leaves the number unchanged.
    /// </summary>
    public static Maybe<double> ParseVolt(this string value) => value.ParseOptionalNumber<double>();

    /// <summary>
    /// Converts the parsed double to int through Convert.ChangeType, so "229.7 V" gives 230 rather
    /// than 229.
    /// </summary>
    public static Maybe<int> ParseVoltAsInteger(this string value) => value.ParseOptionalNumber<int>();

    // ========================================================================
    // Ampere measure
    // ========================================================================

    public static string ToAmpere(this Maybe<double> maybeInAmperes, int maxPrecision = 3) =>
        maybeInAmperes.ToValueOrOff(
            (value) => $"{value.ToNumberWithFlexiblePrecision(maxPrecision)} A");

    /// <summary>
    /// Takes the number as written after stripping the unit, so "100 mA" gives 100, not 0.1.
    /// </summary>
    public static Maybe<double> ParseAmpere(this string value) => value.ParseOptionalNumber();

    // ========================================================================
    // Voltampere measure
    // ========================================================================

    public static string ToVoltAmpere(this Maybe<double> maybeInVoltAmperes) => maybeInVoltAmperes.ToValueOrOff(
        (value) => $"{value.ToNumberWithFlexiblePrecision(2)} VA");

    /// <summary>
    /// Uses the same stripping as the other readers. The writer above uses two decimals, so 12.3456
    /// is written as "12.35 VA" and reads back as 12.35.
    /// </summary>
    public static Maybe<double> ParseVoltAmpere(this string value) => value.ParseOptionalNumber();

    // ========================================================================
    // Watt measure
    // ========================================================================

    public static string ToWatt(this Maybe<double> maybeInWatts) => maybeInWatts.ToValueOrOff(
        (value) => $"{value.ToNumberWithFlexiblePrecision(2)} W");

    /// <summary>
    /// Counterpart of ToWatt, which writes two decimals; "45.5 W" reads back as 45.5.
    /// </summary>
    public static Maybe<double> ParseWatt(this string value) => value.ParseOptionalNumber();

    // ========================================================================
    // Number <--> String parsing/formatting utilitary methods.
    // ========================================================================

    private static string ToNumberWithFlexiblePrecision(this Maybe<double> maybe, int maxPrecision)
        => maybe.HasValue
           ? maybe.Value.ToNumberWithFlexiblePrecision(maxPrecision)
           : throw new InvalidOperationException("ToNumberWithFlexiblePrecision was called on an empty Maybe.");

    /// <summary>
    /// The format "0." followed by maxPrecision '#' characters rounds to at most that many decimals
    /// and drops trailing zeros. With 2, 3.10 gives "3.1" and 3.0 gives "3".
    /// </summary>
    private static string ToNumberWithFlexiblePrecision(this double value, int maxPrecision) => value.ToString($"0.{new string('#', maxPrecision)}", InvariantCulture);

    /// <summary>
    /// Writes the minutes component and two-digit seconds with a colon, so 75 seconds gives "1:15".
    /// Spans shorter than one second, including zero and negative ones, throw ArgumentException,
    /// and fractions of a second are not written.
    /// </summary>
    public static string ToDuration(this TimeSpan timespan) => timespan.TotalSeconds >= 1
                ? timespan.ToString(@"m\:ss")
                : throw new ArgumentException("Duration must be at least one second.");

    /// <summary>
    /// Absent markers give Nothing. Any other text must match one of the exact duration patterns,
    /// or a FormatException is thrown.
    /// </summary>
    public static Maybe<TimeSpan> ParseDuration(this string value) => value.IsOffOrUndefined()
                ? Maybe<TimeSpan>.Nothing
                : Maybe<TimeSpan>.From(TryParseDuration(value));

    /// <summary>
    /// Accepts minutes and seconds with a colon, optionally followed by a trailing space and/or a
    /// literal "m:s" suffix. For example, "2:05", "2:05 " and "2:05 m:s" all give two minutes five
    /// seconds.
    /// </summary>
    private static TimeSpan TryParseDuration(string value)
    {
        try
        {
            // Weird mapping of " " to parse m':'ss"m':'s" :
            // Maybe useful when reading a `.fcsv`, writing later with a modified Autocid or investigating....
            return TimeSpan.ParseExact(value, [@"m\:ss", @"m\:ss\ ", @"m\:ss\m\:\s", @"m\:ss\ \m\:\s"], InvariantCulture);
        }
        catch (FormatException)
        {
            // Rethrown with the offending text in the message; the original exception is not
            // attached as inner exception.
            throw new FormatException($"Value '{value}' is not a valid duration.");
        }
    }

    /// <summary>
    /// Uses total seconds with at most one decimal, so 90 seconds gives "90 s" and 1.5 seconds
    /// gives "1.5 s". Minutes are not split out, unlike ToDuration.
    /// </summary>
    public static string ToSeconds(this TimeSpan timespan) => $"{timespan.TotalSeconds.ToNumberWithFlexiblePrecision(1)} s";

    public static string ToSeconds(this Maybe<TimeSpan> maybe) => maybe.ToValueOrOff(
        (value) => value.ToSeconds());

    /// <summary>
    /// Parses the number with its unit stripped, then builds the span from seconds: "2.5 s" gives
    /// 2.5 seconds and "OFF" gives Nothing. This matches the text ToSeconds writes.
    /// </summary>
    public static Maybe<TimeSpan> ParseSeconds(this string value) => value.ParseOptionalNumber() is var durationInSeconds && durationInSeconds.HasValue
        ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(durationInSeconds.Value))
        : Maybe<TimeSpan>.Nothing;

    /// <summary>
    /// Frequency read as a plain number with the unit stripped, so "50 Hz" gives 50.
    /// </summary>
    public static Maybe<double> ParseHertz(this string value) => value.ParseOptionalNumber();

    /// <summary>
    /// Inductance read as written, so a prefix such as the m in "mH" is dropped without scaling.
    /// </summary>
    public static Maybe<double> ParseHenry(this string value) => value.ParseOptionalNumber();

    /// <summary>
    /// The percent sign is stripped but the value is not divided, so "12.5 %" gives 12.5, not
    /// 0.125.
    /// </summary>
    public static Maybe<double> ParsePercentage(this string value) => value.ParseOptionalNumber();

    /// <summary>
    /// Requires exactly a year-month-day date, a space and a 24-hour time with seconds, parsed with
    /// invariant culture. Any deviation throws FormatException, and the result's Kind is
    /// Unspecified.
    /// </summary>
    public static DateTime ParseDateTime(this string value) => DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", InvariantCulture);

    // ========================================================================
    // Json nodes <--> C# types parsing/formatting
    // ========================================================================

    public static string? GetSenseIfApplicableFor(this JsonNode settingsNode, string testType) => testType switch
    {
        "Insulation" or "Continuity" or "Power" or "Touch Leakage" =>
            settingsNode["Sense"]!.ToString(),
        "Discharge" =>
            settingsNode["Supply"]!.ToString(),
        "Leakage" =>
            settingsNode["Test Type"]!.ToString(),

        _ => null
    };
}
