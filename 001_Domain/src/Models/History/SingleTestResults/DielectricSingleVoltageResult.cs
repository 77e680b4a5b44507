using System;
using System.Diagnostics.CodeAnalysis;
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Test single voltage dielectric result. 
/// </summary>
public record DielectricSingleVoltageResult : SingleTestResult
{
    /// <summary>
    /// Takes the values in the order Deconstruct gives them back, and passes this test's own name
    /// and SingleTestType to the base.
    /// </summary>
    [SetsRequiredMembers]
    public DielectricSingleVoltageResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        DielectricSingleVoltage Settings,
        Maybe<double> CurrentInAmpere,
        Maybe<double> AppliedVoltageInVolt,
        Maybe<double> MaxCurrentInAmpere,
        Maybe<double> InitialInputVoltageInVolt,
        Maybe<double> InitialInputVoltageFrequenceInHertz,
        Maybe<TimeSpan> ElapsedTime)
        : base(nameof(SingleTestType.DielectricSingleVoltage), Description, SingleTestType.DielectricSingleVoltage, Status, ExecutedAt)
    {
        this.Settings = Settings;
        this.CurrentInAmpere = CurrentInAmpere;
        this.AppliedVoltageInVolt = AppliedVoltageInVolt;
        this.MaxCurrentInAmpere = MaxCurrentInAmpere;
        this.InitialInputVoltageInVolt = InitialInputVoltageInVolt;
        this.InitialInputVoltageFrequenceInHertz = InitialInputVoltageFrequenceInHertz;
        this.ElapsedTime = ElapsedTime;
    }

    /// <summary>
    /// Settings.
    /// </summary>
    public required DielectricSingleVoltage Settings { get; init; }

    /// <summary>
    /// Peak current in Ampere.
    /// </summary>
    public Maybe<double> CurrentInAmpere { get; init; }

    /// <summary>
    /// Applied voltage in Volt.
    /// </summary>
    public Maybe<double> AppliedVoltageInVolt { get; init; }

    /// <summary>
    /// Max Current  in Amper
    /// </summary>
    public Maybe<double> MaxCurrentInAmpere { get; init; }

    /// <summary>
    /// Initial input voltage in volt.
    /// </summary>
    public Maybe<double> InitialInputVoltageInVolt { get; init; }

    /// <summary>
    /// Initial input voltage frequency in Hertz.
    /// </summary>
    public Maybe<double> InitialInputVoltageFrequenceInHertz { get; init; }

    /// <summary>
    /// Time elapsed.
    /// </summary>
    public Maybe<TimeSpan> ElapsedTime { get; init; }

    /// <inheritdoc />
    public override string HighlightedPropertyName => nameof(CurrentInAmpere);

    /// <summary>
    /// Deconstructs the result into its values.
    /// </summary>
    public void Deconstruct(
        out string Description,
        out MeasureStatus Status,
        out DateTime ExecutedAt,
        out DielectricSingleVoltage Settings,
        out Maybe<double> CurrentInAmpere,
        out Maybe<double> AppliedVoltageInVolt,
        out Maybe<double> MaxCurrentInAmpere,
        out Maybe<double> InitialInputVoltageInVolt,
        out Maybe<double> InitialInputVoltageFrequenceInHertz,
        out Maybe<TimeSpan> ElapsedTime)
    {
        // The first three values come from the base result and the rest from this record, in
        // declaration order; positional patterns and tuple deconstruction depend on this order, so
        // adding or reordering a property means updating this signature and every caller together.
        Description = this.Description;
        Status = this.Status;
        ExecutedAt = this.ExecutedAt;
        Settings = this.Settings;
        // Values are copied as they stand, so a measurement that was never taken stays empty here
        // rather than becoming zero; callers must check for presence before reading.
        CurrentInAmpere = this.CurrentInAmpere;
        AppliedVoltageInVolt = this.AppliedVoltageInVolt;
        MaxCurrentInAmpere = this.MaxCurrentInAmpere;
        InitialInputVoltageInVolt = this.InitialInputVoltageInVolt;
        InitialInputVoltageFrequenceInHertz = this.InitialInputVoltageFrequenceInHertz;
        // HighlightedPropertyName names CurrentInAmpere, so renaming that property changes which
        // value is highlighted even though nameof keeps it compiling.
        ElapsedTime = this.ElapsedTime;
    }
}
