/*
 * Stores one dielectric ramp test run as an immutable history record, with optional current,
 * voltage and timing readings and the DielectricRamp settings used for the run.
 */
using System;
using Common;
using Domain.Models.SingleTests;


namespace Domain.Models.History.SingleTestResults;


public record DielectricRampResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    DielectricRamp Settings,
    Maybe<double> CurrentInAmpere,
    Maybe<double> AppliedVoltageInVolt,
    Maybe<double> MaxCurrentInAmpere,
    Maybe<double> InitialInputVoltageInVolt,
    Maybe<double> InitialInputVoltageFrequenceInHertz,
    Maybe<TimeSpan> ElapsedTime) : SingleTestResult(nameof(SingleTestType.DielectricRamp), Description, SingleTestType.DielectricRamp, Status, ExecutedAt)
{
    /// <summary>
    /// Here the featured reading is the measured current rather than a resistance.
    /// </summary>
    public override string HighlightedPropertyName => nameof(CurrentInAmpere);
}
