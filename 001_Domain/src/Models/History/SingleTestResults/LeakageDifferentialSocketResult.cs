/*
 * Stores one differential socket leakage test run as history: its settings, the shared base
 * fields, and current, power, line-neutral voltage and elapsed time, each of which may be absent.
 */
using Common;
using Domain.Models.SingleTests;
using System;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// The base receives the LeakageDifferentialSocket member's name and the member itself.
/// </summary>
public record LeakageDifferentialSocketResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    LeakageDifferentialSocket Settings,
    Maybe<double> CurrentInAmpere,
    Maybe<double> PowerInWatt,
    Maybe<double> VoltageLineNeutralInVolt,
    Maybe<TimeSpan> ElapsedTime
) : SingleTestResult(nameof(SingleTestType.LeakageDifferentialSocket), Description, SingleTestType.LeakageDifferentialSocket, Status, ExecutedAt)
{
    /// <summary>
    /// Evaluates to "CurrentInAmpere", and nameof keeps it correct if that property is renamed.
    /// </summary>
    public override string HighlightedPropertyName => $"{nameof(CurrentInAmpere)}";
}
