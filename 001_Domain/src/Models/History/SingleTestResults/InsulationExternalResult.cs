/*
 * Stores one external insulation test run as history: the settings it ran with, the shared base
 * fields, and its readings. Each reading is a Maybe, so any of them can be absent.
 */
using Common;
using Domain.Models.SingleTests;
using System;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// The base gets the enum member's name as a string and the member itself, so both always match
/// this record's test type.
/// </summary>
public record InsulationExternalResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    InsulationExternal Settings,
    Maybe<double> ResistanceInOhm,
    Maybe<double> AppliedVoltageInVolt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> InitialInputVoltageInVolt,
    Maybe<double> InitialInputVoltageFrequencyInHertz,
    Maybe<TimeSpan> ElapsedTime
) : SingleTestResult(nameof(SingleTestType.InsulationExternal), Description, SingleTestType.InsulationExternal, Status, ExecutedAt)
{
    /// <summary>
    /// Evaluates to the string "ResistanceInOhm", and nameof keeps it correct if that property is
    /// renamed.
    /// </summary>
    public override string HighlightedPropertyName => $"{nameof(ResistanceInOhm)}";
}
