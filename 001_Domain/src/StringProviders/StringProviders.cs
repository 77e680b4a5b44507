/*
 * Turns measurement values, enum settings and optional results into display strings built from
 * localized resources, and for a few settings also parses those strings back. DataFormatter is the
 * main entry point, and several of its Humanize overloads hand off to the ToResourceString
 * extensions of the provider classes or to TimeSpanExtensions. Each provider builds its labels
 * once in static readonly fields. Its parse method compares input against those same fields, so a
 * string only parses if it matches text produced by the matching ToResourceString or listing
 * method in the same run. Unknown enum values throw rather than yield a fallback label.
 */
using System.Globalization;
using System.Text;
using Common;
using Common.Helpers;

using Domain.Models;
using Domain.Models.History;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;

using Domain.Languages;

namespace Domain.StringProviders
{
    public static class DataFormatter
    {
        /// <summary>
        /// The current culture is read once, when the class is first used, and every number
        /// formatted here uses it; changing CurrentCulture afterwards does not change this class's
        /// output.
        /// </summary>
        private static readonly CultureInfo culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Converts the int to double and reuses the double overload, so int and double results go
        /// through the same formatting; an absent value shows the undefined-result text followed by
        /// a space and the unit.
        /// </summary>
        public static string Humanize(this Maybe<int> maybeValue, string unit)
        {
            return maybeValue.HasValue ? ((double)maybeValue.Value).Humanize(unit) : $"{Resources.UndefinedResult} {unit}";
        }

        public static string Humanize(this Maybe<double> maybeValue, string unit)
        {
            return maybeValue.HasValue ? maybeValue.Value.Humanize(unit) : $"{Resources.UndefinedResult} {unit}";
        }

        /// <summary>
        /// Passes the unit and the cached culture to ToStringWithMetricSuffix; this class adds
        /// nothing else to the number.
        /// </summary>
        public static string Humanize(this double value, string unit)
        {
            return value.ToStringWithMetricSuffix(unit, culture);
        }

        public static string Humanize(this int value, string unit)
        {
            return value.ToStringWithMetricSuffix(unit, culture);
        }

        /// <summary>
        /// An absent duration falls back to the undefined-result text with the seconds
        /// abbreviation; a present one goes to TimeSpanExtensions.Humanize, which writes minutes,
        /// seconds and milliseconds.
        /// </summary>
        public static string Humanize(this Maybe<TimeSpan> maybeValue)
        {
            return maybeValue.HasValue ? maybeValue.Value.Humanize() : $"{Resources.UndefinedResult} {Resources.SecondsAbbreviation}";
        }

        /// <summary>
        /// Not an extension method, so it must be called as DataFormatter.Humanize(span); the inner
        /// call resolves to the TimeSpanExtensions extension, not back to this method.
        /// </summary>
        public static string Humanize(TimeSpan value)
        {
            return value.Humanize();
        }

        /// <summary>
        /// Any StopCriterionType other than Timer, Manual and Automatic throws
        /// NotSupportedException instead of producing a blank label.
        /// </summary>
        public static string Humanize(this StopCriterionType stopCriterionType)
        {
            return stopCriterionType switch
            {
                StopCriterionType.Timer => Resources.Duration,
                StopCriterionType.Manual => Resources.Manual,
                StopCriterionType.Automatic => Resources.Automatic,
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// The numbers are fixed text and only the unit symbols come from resources, so _10A
        /// renders as "10 " followed by the ampere symbol whatever the culture.
        /// </summary>
        public static string Humanize(this NominalCurrent nominalCurrent)
        {
            var mASymbol = Resources.MilliAmpereAbbreviation;
            var aSymbol = Resources.AmpereSymbolUpperCase;

            return nominalCurrent switch
            {
                NominalCurrent._10A   => $"10 {aSymbol}",
                NominalCurrent._25A   => $"25 {aSymbol}",
                NominalCurrent._100mA => $"100 {mASymbol}",
                NominalCurrent._200mA => $"200 {mASymbol}",
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Returns the undefined-result text with no unit when the section is absent; a present
        /// value goes to the private overload below.
        /// </summary>
        public static string Humanize(this Maybe<WiresSection> wiresSection)
        {
            return wiresSection.HasValue ? Humanize(wiresSection.Value) : Resources.UndefinedResult;
        }

        /// <summary>
        /// Returns only the number, without a unit; decimals use the cached culture, so 0.5 becomes
        /// "0,5" under a culture with a comma separator, while the largest section is the fixed
        /// text "≥ 6".
        /// </summary>
        private static string Humanize(WiresSection wiresSection)
        {
            var mm = Resources.MilliMetreSymbolLowerCase;

            return wiresSection switch
            {
                WiresSection._0_5mm => $"{0.5.ToString(culture)}",
                WiresSection._0_75mm => $"{0.75.ToString(culture)}",
                WiresSection._1mm => $"{1.ToString(culture)}",
                WiresSection._1_5mm => $"{1.5.ToString(culture)}",
                WiresSection._2_5mm => $"{2.5.ToString(culture)}",
                WiresSection._4mm => $"{4.ToString(culture)}",
                WiresSection._6mmAndUp => $"≥ 6",
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Each signal form has its own resource label; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static string Humanize(this SignalForm signalForm)
        {
            return signalForm switch
            {
                SignalForm.ACPlusMinus   => Resources.ACPlusMinus,
                SignalForm.ACMinusPlus   => Resources.ACMinusPlus,
                SignalForm.HalfwavePlus  => Resources.HWPlus,
                SignalForm.HalfwaveMinus => Resources.HWMinus,
                SignalForm.DCPlus        => Resources.DCPlus,
                SignalForm.DCMinus       => Resources.DCMinus,
                _ => throw new NotSupportedException(),
            };
        }

        public static string Humanize(this RcdTimeDelay rcdTimeDelay)
        {
            return rcdTimeDelay switch
            {
                RcdTimeDelay.S => Resources.SelectiveRcdTimeDelay,
                RcdTimeDelay.G => Resources.GeneralRcdTimeDelay,
                _ => throw new NotSupportedException(),
            };
        }

        public static string Humanize(this RcdType rcdType)
        {
            return rcdType switch
            {
                RcdType.A  => Resources.RCDType_A,
                RcdType.AC => Resources.RCDType_AC,
                RcdType.B  => Resources.RCDType_B,
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Each limit is written as its number, a space and the volt symbol from resources, e.g.
        /// _50V gives "50 " followed by that symbol.
        /// </summary>
        public static string Humanize(this FaultVoltageLimit faultVoltageLimit)
        {
            var voltSymbol = Resources.VoltSymbolUpperCase;

            return faultVoltageLimit switch
            {
                FaultVoltageLimit._25V => $"{25.ToString(culture)} {voltSymbol}",
                FaultVoltageLimit._50V => $"{50.ToString(culture)} {voltSymbol}",
                FaultVoltageLimit._65V => $"{65.ToString(culture)} {voltSymbol}",
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Delegates to RCDNoTripDurationStringProvider so the displayed text is the same string
        /// that provider produces.
        /// </summary>
        public static string Humanize(this RCDNoTripDuration rCDNoTripDuration)
        {
            return rCDNoTripDuration.ToResourceString();
        }

        /// <summary>
        /// Delegates to RCDTrippingCurrentStringProvider; the UserDefined value comes back as the
        /// generic "other" resource text.
        /// </summary>
        public static string Humanize(this RCDTrippingCurrent rCDTrippingCurrent)
        {
            return rCDTrippingCurrent.ToResourceString();
        }

        /// <summary>
        /// Only the half factor needs culture formatting because of its decimal separator; whole
        /// factors are literal text such as "x4".
        /// </summary>
        public static string Humanize(this CurrentFactor currentFactor)
        {
            return currentFactor switch
            {
                CurrentFactor.x0_5 => $"x{0.5.ToString(culture)}",
                CurrentFactor.x1 => "x1",
                CurrentFactor.x2 => "x2",
                CurrentFactor.x4 => "x4",
                CurrentFactor.x5 => "x5",
                CurrentFactor.x10 => "x10",
                _ => throw new NotSupportedException(),
            };
        }

        public static string Humanize(this DischargeMeasureType dischargeMeasureType)
        {
            return dischargeMeasureType switch
            {
                DischargeMeasureType.Socket => Resources.Socket,
                DischargeMeasureType.Tripod => Resources.Tripod,
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Uses DischargeVoltageStringProvider, so the result is exactly a string its parser
        /// accepts.
        /// </summary>
        public static string Humanize(this DischargeVoltage dischargeVoltage)
        {
            return dischargeVoltage.ToResourceString();
        }

        /// <summary>
        /// Five touch-leakage standards map to their resource labels; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static string Humanize(this TouchLeakageStandard standard)
        {
            return standard switch
            {
                TouchLeakageStandard.Unweighted               => Resources.Unweighted,
                TouchLeakageStandard.WeightedPerception       => Resources.WeightedPerception,
                TouchLeakageStandard.WeightedLetGo            => Resources.WeightedLetGo,
                TouchLeakageStandard.WeightedForHighFrequency => Resources.WeightedForHighFrequency,
                TouchLeakageStandard.WeldingCircuit => Resources.WeldingCircuit,
                _ => throw new NotSupportedException(),
            };
        }

        public static string Humanize(this WireType wireType)
        {
            return wireType switch
            {
                WireType.TwoWires  => Resources.TwoWires,
                WireType.FourWires => Resources.FourWires,
                _ => throw new NotSupportedException(),
            };
        }

        public static string Humanize(this ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                ElectricalNetwork.SinglePhase => Resources.SinglePhase,
                ElectricalNetwork.ThreePhase  => Resources.ThreePhase,
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Called as a plain static method; an absent selection shows the disabled text rather than
        /// the undefined-result text used for other missing values.
        /// </summary>
        public static string Humanize(Maybe<LoopImpedanceLimitSelection> limitSelection)
        {
            return limitSelection.HasValue ? Humanize(limitSelection.Value) : Resources.Disabled;
        }

        /// <summary>
        /// Reached only through the Maybe overload above; overload resolution picks it because the
        /// argument there is the unwrapped enum.
        /// </summary>
        private static string Humanize(LoopImpedanceLimitSelection limitSelection)
        {
            return limitSelection switch
            {
                LoopImpedanceLimitSelection.Zs => Resources.Zs,
                LoopImpedanceLimitSelection.Ik => Resources.Ik,
                LoopImpedanceLimitSelection.Isc => Resources.Isc,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Maps the trip and no-trip test currents to their resource labels; any other value throws
        /// NotImplementedException.
        /// </summary>
        public static string Humanize(TestCurrent testCurrent)
        {
            return testCurrent switch
            {
                TestCurrent.Trip => Resources.Trip,
                TestCurrent.NoTrip => Resources.NoTrip,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// The user-defined compensation is shown with the generic "other" label, not with a value.
        /// </summary>
        public static string Humanize(LeadCompensationUsage leadCompensationUsage)
        {
            return leadCompensationUsage switch
            {
                LeadCompensationUsage.Default => Resources.Default_LeadCompensation,
                LeadCompensationUsage.UserDefined => Resources.Other,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Same pattern as the loop-impedance version: an absent selection shows the disabled text.
        /// </summary>
        public static string Humanize(Maybe<LineImpedanceLimitSelection> limitSelection)
        {
            return limitSelection.HasValue ? Humanize(limitSelection.Value) : Resources.Disabled;
        }

        private static string Humanize(LineImpedanceLimitSelection limitSelection)
        {
            return limitSelection switch
            {
                LineImpedanceLimitSelection.Zi => Resources.Zi,
                LineImpedanceLimitSelection.Ik => Resources.Ik,
                LineImpedanceLimitSelection.Isc => Resources.Isc,
                _ => throw new NotImplementedException()
            };
        }
    }

    /// <summary>
    /// Holds the three discharge-voltage labels and converts both ways between them and
    /// DischargeVoltage.
    /// </summary>
    public static class DischargeVoltageStringProvider
    {
        /// <summary>
        /// Built once at type initialization from the resource volt symbol; the parser below
        /// compares against these same fields, so the list, the formatter and the parser agree
        /// within one run.
        /// </summary>
        private static readonly string DischargeVoltage_34V  = $"{34} {Resources.VoltSymbolUpperCase}";
        private static readonly string DischargeVoltage_60V  = $"{60} {Resources.VoltSymbolUpperCase}";
        private static readonly string DischargeVoltage_120V = $"{120} {Resources.VoltSymbolUpperCase}";

        /// <summary>
        /// Returns a new list on each call, in ascending voltage order, with the same strings
        /// ToResourceString produces.
        /// </summary>
        public static IEnumerable<string> GetDischargeVoltages()
        {
            return new List<string> { DischargeVoltage_34V, DischargeVoltage_60V, DischargeVoltage_120V };
        }

        public static string ToResourceString(this DischargeVoltage dischargeVoltage)
        {
            return dischargeVoltage switch
            {
                DischargeVoltage._34V => DischargeVoltage_34V,
                DischargeVoltage._60V => DischargeVoltage_60V,
                DischargeVoltage._120V => DischargeVoltage_120V,
                _ => throw new ArgumentException($"Invalid discharge voltage: {dischargeVoltage}", nameof(dischargeVoltage)),
            };
        }

        /// <summary>
        /// The { } pattern rejects null, so a null argument falls through to the ArgumentException,
        /// as does any string that differs in any character, e.g. the number without the separating
        /// space.
        /// </summary>
        public static DischargeVoltage GetDischargeVoltageFrom(string dischargeVoltage)
        {
            return dischargeVoltage switch
            {
                { } value when value == DischargeVoltage_34V  => DischargeVoltage._34V,
                { } value when value == DischargeVoltage_60V  => DischargeVoltage._60V,
                { } value when value == DischargeVoltage_120V => DischargeVoltage._120V,
                _ => throw new ArgumentException($"Invalid discharge voltage: {dischargeVoltage}", nameof(dischargeVoltage)),
            };
        }
    }

    /// <summary>
    /// Maps each measurement status to its localized label; there is no reverse lookup for
    /// statuses.
    /// </summary>
    public static class MeasureStatusStringProvider
    {
        public static string ToResourceString(this MeasureStatus measureStatus)
        {
            return measureStatus switch
            {
                MeasureStatus.NotApplicable => Resources.NotApplicableMeasure,
                MeasureStatus.NotPerformed => Resources.NotPerformedMeasure,
                MeasureStatus.Aborted => Resources.AbortedMeasure,
                MeasureStatus.Failed => Resources.FailedMeasure,
                MeasureStatus.Performed => Resources.PerformedMeasure,
                MeasureStatus.Success => Resources.SuccessMeasure,
                _ => throw new NotImplementedException()
            };
        }
    }

    /// <summary>
    /// Same two-way scheme as the discharge voltages, for four nominal voltages.
    /// </summary>
    public static class NominalVoltageStringProvider
    {
        private static readonly string NominalVoltage_100V = $"{100} {Resources.VoltSymbolUpperCase}";
        private static readonly string NominalVoltage_250V = $"{250} {Resources.VoltSymbolUpperCase}";
        private static readonly string NominalVoltage_500V = $"{500} {Resources.VoltSymbolUpperCase}";
        private static readonly string NominalVoltage_1000V = $"{1000} {Resources.VoltSymbolUpperCase}";

        public static IEnumerable<string> GetNominalVoltages()
        {
            return [NominalVoltage_100V, NominalVoltage_250V, NominalVoltage_500V, NominalVoltage_1000V];
        }

        public static string ToResourceString(this NominalVoltage nominalVoltage)
        {
            return nominalVoltage switch
            {
                NominalVoltage._100V  => NominalVoltage_100V,
                NominalVoltage._250V  => NominalVoltage_250V,
                NominalVoltage._500V  => NominalVoltage_500V,
                NominalVoltage._1000V => NominalVoltage_1000V,
                _ => throw new ArgumentException($"Invalid nominal voltage: {nominalVoltage}", nameof(nominalVoltage)),
            };
        }

        /// <summary>
        /// String == is an exact ordinal comparison against the cached labels; null or any other
        /// text throws ArgumentException naming the parameter.
        /// </summary>
        public static NominalVoltage GetNominalVoltageFrom(string nominalVoltage)
        {
            return nominalVoltage switch
            {
                { } value when value == NominalVoltage_100V => NominalVoltage._100V,
                { } value when value == NominalVoltage_250V => NominalVoltage._250V,
                { } value when value == NominalVoltage_500V => NominalVoltage._500V,
                { } value when value == NominalVoltage_1000V => NominalVoltage._1000V,
                _ => throw new ArgumentException($"Invalid nominal voltage: {nominalVoltage}", nameof(nominalVoltage)),
            };
        }
    }

    /// <summary>
    /// The two durations use the singular and plural second resources, so 1 is followed by the
    /// singular word and 2 by the plural.
    /// </summary>
    public static class RCDNoTripDurationStringProvider
    {
        private static readonly string OneSecond  = $"{1} {Resources.Second}";
        private static readonly string TwoSeconds = $"{2} {Resources.Seconds}";

        /// <summary>
        /// Unknown durations throw ArgumentOutOfRangeException carrying the offending value.
        /// </summary>
        public static string ToResourceString(this RCDNoTripDuration duration)
        {
            return duration switch
            {
                RCDNoTripDuration.OneSecond  => OneSecond,
                RCDNoTripDuration.TwoSeconds => TwoSeconds,
                _ => throw new ArgumentOutOfRangeException(nameof(duration), duration, null)
            };
        }
    }

    public static class RCDTrippingCurrentStringProvider
    {
        /// <summary>
        /// The five currents below one ampere are labeled with the milliampere abbreviation.
        /// </summary>
        private static readonly string RCDTrippingCurrent_10mA = $"{10} {Resources.MilliAmpereAbbreviation}";
        private static readonly string RCDTrippingCurrent_30mA = $"{30} {Resources.MilliAmpereAbbreviation}";
        private static readonly string RCDTrippingCurrent_100mA = $"{100} {Resources.MilliAmpereAbbreviation}";
        private static readonly string RCDTrippingCurrent_300mA = $"{300} {Resources.MilliAmpereAbbreviation}";
        private static readonly string RCDTrippingCurrent_500mA = $"{500} {Resources.MilliAmpereAbbreviation}";
        /// <summary>
        /// 1000 mA is labeled in amperes, so the enum member _1000mA maps to "1 " followed by the
        /// ampere symbol.
        /// </summary>
        private static readonly string RCDTrippingCurrent_1A = $"{1} {Resources.AmpereSymbolUpperCase}";

        public static string ToResourceString(this RCDTrippingCurrent rcdTrippingCurrent)
        {
            return rcdTrippingCurrent switch
            {
                RCDTrippingCurrent._10mA   => RCDTrippingCurrent_10mA,
                RCDTrippingCurrent._30mA   => RCDTrippingCurrent_30mA,
                RCDTrippingCurrent._100mA  => RCDTrippingCurrent_100mA,
                RCDTrippingCurrent._300mA  => RCDTrippingCurrent_300mA,
                RCDTrippingCurrent._500mA  => RCDTrippingCurrent_500mA,
                RCDTrippingCurrent._1000mA => RCDTrippingCurrent_1A,
                RCDTrippingCurrent.UserDefined => Resources.Other,
                _ => throw new ArgumentException($"Invalid RCD tripping current: {rcdTrippingCurrent}", nameof(rcdTrippingCurrent)),
            };
        }

        /// <summary>
        /// Lists only the six fixed currents in ascending order; the user-defined option is not
        /// included.
        /// </summary>
        public static IEnumerable<string> GetRCDTrippingCurrents()
        {
            return new string[]
            {
                RCDTrippingCurrent_10mA,
                RCDTrippingCurrent_30mA,
                RCDTrippingCurrent_100mA,
                RCDTrippingCurrent_300mA,
                RCDTrippingCurrent_500mA,
                RCDTrippingCurrent_1A,
            };
        }

        /// <summary>
        /// Accepts only the six fixed labels; the "other" text returned for UserDefined is not
        /// matched here and throws ArgumentException, as does null.
        /// </summary>
        public static RCDTrippingCurrent GetRCDTrippingCurrentFrom(string rcdTrippingCurrent)
        {
            return rcdTrippingCurrent switch
            {
                { } value when value == RCDTrippingCurrent_10mA   => RCDTrippingCurrent._10mA,
                { } value when value == RCDTrippingCurrent_30mA   => RCDTrippingCurrent._30mA,
                { } value when value == RCDTrippingCurrent_100mA  => RCDTrippingCurrent._100mA,
                { } value when value == RCDTrippingCurrent_300mA  => RCDTrippingCurrent._300mA,
                { } value when value == RCDTrippingCurrent_500mA  => RCDTrippingCurrent._500mA,
                { } value when value == RCDTrippingCurrent_1A  => RCDTrippingCurrent._1000mA,
                _ => throw new ArgumentException($"Invalid RCD tripping current: {rcdTrippingCurrent}", nameof(rcdTrippingCurrent)),
            };
        }
    }

    /// <summary>
    /// Formats a duration as up to three comma-separated parts: whole minutes, seconds and
    /// milliseconds.
    /// </summary>
    public static class TimeSpanExtensions
    {
        public static string Humanize(this TimeSpan timeSpan)
        {
            var stringBuilder = new StringBuilder();

            // TotalMinutes includes hours and days and the cast truncates it, so 2 h 5 min gives
            // "125 min" with no hour part.
            if (timeSpan.TotalMinutes >= 1)
            {
                stringBuilder.Append($"{(int)timeSpan.TotalMinutes} min");
            }

            // Uses the Seconds component, not the total, so time already counted in minutes is not
            // repeated; 90.5 s gives "1 min, 30 sec, 500 ms".
            if (timeSpan.Seconds > 0)
            {
                // The separator is added only when an earlier part exists, so 45 s alone gives "45
                // sec" with no leading comma.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append($"{timeSpan.Seconds} sec");
            }

            if (timeSpan.Milliseconds > 0)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append($"{timeSpan.Milliseconds} ms");
            }

            // Zero, spans shorter than one millisecond and negative spans, whose components are
            // never positive, all return "0 sec".
            return stringBuilder.Length > 0 ? stringBuilder.ToString() : "0 sec";
        }
    }
}
