/*
 * Stores one loop impedance test run: its settings and measured values, each possibly absent, with
 * the name and type passed to the base result fixed to LoopImpedance.
 */
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

public record LoopImpedanceResult(
  string Description,
  MeasureStatus Status,
  DateTime ExecutedAt,
  LoopImpedance Settings,
  Maybe<double> ImpedanceInOhm,
  Maybe<double> ShortCircuitCurrentInAmpere,
  Maybe<double> ResistanceInOhm,
  Maybe<double> InductanceInHenry,
  Maybe<double> InitialInputVoltageInVolt,
  Maybe<double> InitialInputVoltageFrequenceInHertz,
  Maybe<double> FaultVoltageInVolt)
  : SingleTestResult(nameof(SingleTestType.LoopImpedance), Description, SingleTestType.LoopImpedance, Status, ExecutedAt)
{
  /// <summary>
  /// Yields the string "ImpedanceInOhm"; nameof keeps it matching that property through renames.
  /// </summary>
  public override string HighlightedPropertyName => nameof(ImpedanceInOhm);
}
