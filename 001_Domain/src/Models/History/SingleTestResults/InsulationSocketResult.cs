/*
 * Stores one socket insulation test run as history: the settings used, the shared base fields, and
 * its readings. Each reading is a Maybe, so it can be absent.
 */
using Common;
using Domain.Models.SingleTests;
using System;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// The base receives the InsulationSocket member's name and the member itself, so both stay
/// consistent.
/// </summary>
public record InsulationSocketResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    InsulationSocket Settings,
    Maybe<double> ResistanceInOhm,
    Maybe<double> AppliedVoltageInVolt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> InputVoltageInVolt,
    Maybe<double> InputVoltageFrequenceInHertz,
    Maybe<TimeSpan> ElapsedTime
) : SingleTestResult(nameof(SingleTestType.InsulationSocket), Description, SingleTestType.InsulationSocket, Status, ExecutedAt)
{
    /// <summary>
    /// Evaluates to "ResistanceInOhm", which marks resistance as this result's highlighted reading.
    /// </summary>
    public override string HighlightedPropertyName => $"{nameof(ResistanceInOhm)}";
}
