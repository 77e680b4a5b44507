using System;
using System.Diagnostics.CodeAnalysis;
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Discharge socket result. 
/// </summary>
public record DischargeSocketResult : SingleTestResult
{
    /// <summary>
    /// Takes the values in the order Deconstruct gives them back, and passes this test's own name
    /// and SingleTestType to the base.
    /// </summary>
    [SetsRequiredMembers]
    public DischargeSocketResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        DischargeSocket Settings,
        Maybe<TimeSpan> DischargeDuration,
        Maybe<double> VoltageBetweenLineAndNeutralInVolt,
        Maybe<double> PeakVoltageInVolt,
        Maybe<double> InitialPeakVoltageInVolt)
        : base(nameof(SingleTestType.DischargeSocket), Description, SingleTestType.DischargeSocket, Status, ExecutedAt)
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
    public required DischargeSocket Settings { get; init; }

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
        out DischargeSocket Settings,
        out Maybe<TimeSpan> DischargeDuration,
        out Maybe<double> VoltageBetweenLineAndNeutralInVolt,
        out Maybe<double> PeakVoltageInVolt,
        out Maybe<double> InitialPeakVoltageInVolt)
    {
        // Parameter order here is the contract for positional deconstruction: base values first,
        // then settings, duration and the three voltages, which must be kept in this order by
        // callers.
        Description = this.Description;
        Status = this.Status;
        ExecutedAt = this.ExecutedAt;
        Settings = this.Settings;
        // DischargeDuration is the highlighted value, so it comes right after the settings; an
        // empty duration stays empty here instead of becoming zero.
        DischargeDuration = this.DischargeDuration;
        VoltageBetweenLineAndNeutralInVolt = this.VoltageBetweenLineAndNeutralInVolt;
        PeakVoltageInVolt = this.PeakVoltageInVolt;
        InitialPeakVoltageInVolt = this.InitialPeakVoltageInVolt;
    }
}
