/*
 * Stores one power and leakage test run: its settings, measured electrical values and elapsed
 * time, each possibly absent.
 */
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Both name and type given to the base come from SingleTestType.PowerAndLeakage, so callers cannot
/// set them.
/// </summary>
public record PowerAndLeakageResult(
  string Description,
  MeasureStatus Status,
  DateTime ExecutedAt,
  PowerAndLeakage Settings,
  Maybe<double> DifferentialCurrentInAmpere,
  Maybe<double> ApparentPowerInVoltAmpere,
  Maybe<double> ActivePowerInWatt,
  Maybe<double> TotalHarmonicDistortionCurrent,
  Maybe<double> TotalHarmonicDistortionVoltage,
  Maybe<double> TouchCurrentInAmpere,
  Maybe<double> CurrentInAmpere,
  Maybe<double> PowerFactor,
  Maybe<double> FrequencyInHertz,
  Maybe<TimeSpan> ElapsedTime)
  : SingleTestResult(nameof(SingleTestType.PowerAndLeakage), Description, SingleTestType.PowerAndLeakage, Status, ExecutedAt)
{
  /// <summary>
  /// Yields the string "DifferentialCurrentInAmpere", chosen by nameof so it stays tied to that
  /// property through renames.
  /// </summary>
  public override string HighlightedPropertyName => nameof(DifferentialCurrentInAmpere);
}
