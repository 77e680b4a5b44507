/*
 * Stores one differential clamp leakage test run as history: its settings, the shared base fields,
 * and current, power, line-neutral voltage and elapsed time, each of which may be absent.
 */
using Common;
using Domain.Models.SingleTests;
using System;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// The base gets the enum member's name and the member itself.
/// </summary>
public record LeakageDifferentialClampResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    LeakageDifferentialClamp Settings,
    Maybe<double> CurrentInAmpere,
    Maybe<double> PowerInWatt,
    Maybe<double> VoltageLineNeutralInVolt,
    Maybe<TimeSpan> ElapsedTime
) : SingleTestResult(nameof(SingleTestType.LeakageDifferentialClamp), Description, SingleTestType.LeakageDifferentialClamp, Status, ExecutedAt)
{
    /// <summary>
    /// Evaluates to "CurrentInAmpere", so current is this result's highlighted reading.
    /// </summary>
    public override string HighlightedPropertyName => $"{nameof(CurrentInAmpere)}";
}
