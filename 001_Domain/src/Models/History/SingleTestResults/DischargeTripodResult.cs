using System;
using System.Diagnostics.CodeAnalysis;
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Discharge tripod result. 
/// </summary>
public record DischargeTripodResult : SingleTestResult
{
    /// <summary>
    /// Takes the values in the order Deconstruct gives them back, and passes this test's own name
    /// and SingleTestType to the base.
    /// </summary>
    [SetsRequiredMembers]
    public DischargeTripodResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        DischargeTripod Settings,
        Maybe<TimeSpan> DischargeDuration,
        Maybe<double> VoltageBetweenLineAndNeutralInVolt,
        Maybe<double> PeakVoltageInVolt,
        Maybe<double> InitialPeakVoltageInVolt)
        : base(nameof(SingleTestType.DischargeTripod), Description, SingleTestType.DischargeTripod, Status, ExecutedAt)
    {
        this.Settings = Settings;
        this.DischargeDuration = DischargeDuration;
        this.VoltageBetweenLineAndNeutralInVolt = VoltageBetweenLineAndNeutralInVolt;
        this.PeakVoltageInVolt = PeakVoltageInVolt;
        this.InitialPeakVoltageInVolt = InitialPeakVoltageInVolt;
    }

    /// <summary>
    /// Settings.
    /// </summary>
    public required DischargeTripod Settings { get; init; }

    /// <summary>
    /// Discharge duration.
    /// </summary>
    public Maybe<TimeSpan> DischargeDuration { get; init; }

    /// <summary>
    /// Voltage between line and neutral in volt.
    /// </summary>
    public Maybe<double> VoltageBetweenLineAndNeutralInVolt { get; init; }

    /// <summary>
    /// Peak voltage in volt.
    /// </summary>
    public Maybe<double> PeakVoltageInVolt { get; init; }

    /// <summary>
    /// Initial peak voltage in volt.
    /// </summary>
    public Maybe<double> InitialPeakVoltageInVolt { get; init; }

    /// <inheritdoc />
    public override string HighlightedPropertyName => nameof(DischargeDuration);

    /// <summary>
    /// Deconstructs the result into its values.
    /// </summary>
    public void Deconstruct(
        out string Description,
        out MeasureStatus Status,
        out DateTime ExecutedAt,
        out DischargeTripod Settings,
        out Maybe<TimeSpan> DischargeDuration,
        out Maybe<double> VoltageBetweenLineAndNeutralInVolt,
        out Maybe<double> PeakVoltageInVolt,
        out Maybe<double> InitialPeakVoltageInVolt)
    {
        // This mirrors the socket result member for member, so any change to one discharge
        // result's shape or order should be made to the other as well to keep callers consistent.
        Description = this.Description;
        Status = this.Status;
        ExecutedAt = this.ExecutedAt;
        Settings = this.Settings;
        // DischargeDuration is named as the highlighted property; it is passed through even when
        // empty, so callers must handle a missing duration.
        DischargeDuration = this.DischargeDuration;
        VoltageBetweenLineAndNeutralInVolt = this.VoltageBetweenLineAndNeutralInVolt;
        PeakVoltageInVolt = this.PeakVoltageInVolt;
        InitialPeakVoltageInVolt = this.InitialPeakVoltageInVolt;
    }
}
