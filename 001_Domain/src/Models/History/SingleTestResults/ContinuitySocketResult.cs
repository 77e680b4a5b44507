/*
 * Same shape as the external continuity result, but it holds ContinuitySocket settings and passes
 * the ContinuitySocket type and its name to the base record.
 */
using System;
using Common;
using Domain.Models.SingleTests;


namespace Domain.Models.History.SingleTestResults;


public record ContinuitySocketResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    ContinuitySocket Settings,
    Maybe<double> ResistanceInOhm,
    Maybe<double> AppliedVoltageInVolt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> MaxResistanceInOhm,
    Maybe<double> InitialInputVoltageInVolt,
    Maybe<double> InitialInputVoltageFrequenceInHertz,
    Maybe<TimeSpan> ElapsedTime) : SingleTestResult(nameof(SingleTestType.ContinuitySocket), Description, SingleTestType.ContinuitySocket, Status, ExecutedAt)
{
    /// <summary>
    /// Resistance is the featured reading here too, given to consumers as a property name string.
    /// </summary>
    public override string HighlightedPropertyName => nameof(ResistanceInOhm);
}
