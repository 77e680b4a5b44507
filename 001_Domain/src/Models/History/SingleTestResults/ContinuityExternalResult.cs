/*
 * Stores one external continuity test run as an immutable history record, holding its settings,
 * status, time and measurements wrapped in Maybe so that any of them may be absent.
 */
using System;
using Common;
using Domain.Models.SingleTests;


namespace Domain.Models.History.SingleTestResults;


public record ContinuityExternalResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    ContinuityExternal Settings,
    Maybe<double> ResistanceInOhm,
    Maybe<double> AppliedVoltageInVolt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> MaxResistanceInOhm,
    Maybe<double> InitialInputVoltageInVolt,
    Maybe<double> InitialInputVoltageFrequenceInHertz,
    Maybe<TimeSpan> ElapsedTime) : SingleTestResult(nameof(SingleTestType.ContinuityExternal), Description, SingleTestType.ContinuityExternal, Status, ExecutedAt)
{
    /// <summary>
    /// Names the resistance reading as the featured value, and nameof keeps this string in step if
    /// the parameter is renamed.
    /// </summary>
    public override string HighlightedPropertyName => nameof(ResistanceInOhm);
}
