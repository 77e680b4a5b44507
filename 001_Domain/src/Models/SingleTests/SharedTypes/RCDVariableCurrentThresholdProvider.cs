/*
 * Supplies fixed minimum and maximum thresholds for a combination of RCD type, current factor and
 * signal form. A static table of entries is built once when the class is first used. Both public
 * lookups scan that table for the one entry matching all three keys and return one of its two
 * integer columns. A combination missing from the table gets no default value, and the lookup
 * throws instead.
 */
namespace Domain.Models.SingleTests.SharedTypes;

/// <summary>
/// One table row: the first three members form the lookup key, and the last two are the values
/// returned by the min and max lookups. As a positional record it compares by value, though the
/// lookups compare only the three key members.
/// </summary>
internal record RCDThresholdEntry(
    RcdType RcdType,
    CurrentFactor CurrentFactor,
    SignalForm SignalForm,
    int MinThreshold,
    int MaxThreshold
);

/// <summary>
/// Callers must pass a combination that exists in the table, and each call is a linear scan over
/// every entry.
/// </summary>
public static class RCDVariableCurrentThresholdProvider
{
    /// <summary>
    /// Assigned once by the static constructor and never reassigned afterwards. Both lookups read
    /// it, so its rows alone decide which combinations can be answered.
    /// </summary>
    private static readonly IEnumerable<RCDThresholdEntry> rCDThresholdEntries;

    /// <summary>
    /// The runtime runs this before the first access to any member of the class, so the table is in
    /// place before either lookup can run.
    /// </summary>
    static RCDVariableCurrentThresholdProvider()
    {
        rCDThresholdEntries = GetEntries();
    }

    /// <summary>
    /// Single enumerates every entry and throws InvalidOperationException if no entry matches or if
    /// more than one does, so each key triple must appear exactly once. Example: RcdType.B,
    /// CurrentFactor.x4, SignalForm.DCPlus matches one row and returns 6, while RcdType.AC with
    /// SignalForm.HalfwavePlus has no row under any factor and throws.
    /// </summary>
    public static int GetVariableCurrentThresholdMinInmAFor(
        RcdType rcdType,
        CurrentFactor currentFactor,
        SignalForm signalForm
    ) => rCDThresholdEntries
        .Single(e =>
            e.RcdType == rcdType && e.CurrentFactor == currentFactor && e.SignalForm == signalForm
        )
        .MinThreshold;

    /// <summary>
    /// Uses the same key match as the minimum lookup but returns the other column. Example:
    /// RcdType.A, CurrentFactor.x5, SignalForm.ACPlusMinus gives 300, while the same type and
    /// factor with SignalForm.HalfwavePlus gives 100. RcdType.B with CurrentFactor.x4 exists only
    /// for the two DC forms, so asking for ACPlusMinus throws.
    /// </summary>
    public static int GetVariableCurrentThresholdMaxInmAFor(
        RcdType rcdType,
        CurrentFactor currentFactor,
        SignalForm signalForm
    ) => rCDThresholdEntries
        .Single(e =>
            e.RcdType == rcdType && e.CurrentFactor == currentFactor && e.SignalForm == signalForm
        )
        .MaxThreshold;

		/// <summary>
		/// Builds the table that the static constructor stores, and a new collection is created on
		/// each call, though only that constructor calls it. Rows are grouped by RCD type and then
		/// by current factor, and each signal form appears once per factor, which keeps every key
		/// triple unique as the lookups require.
		/// </summary>
		private static IEnumerable<RCDThresholdEntry> GetEntries()
		{
				// Every row has a minimum of 6. The maximum depends on the factor: 1000 for x0_5
				// and x1, 500 for x2, 300 for x4 and x5, and 100 for x10, except that the halfwave
				// forms at x5 drop to 100. Only type B has the DC forms and the x4 and x10
				// factors. Type AC has just the two AC forms, and type A adds the halfwave forms
				// from x1 upward. A new row whose three keys repeat an existing row makes both
				// lookups throw for that key.
				return [
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.AC,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
						new RCDThresholdEntry(
								RcdType: RcdType.A,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.DCPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x0_5,
								SignalForm: SignalForm.DCMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x1,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 1000
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.DCPlus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x2,
								SignalForm: SignalForm.DCMinus,
								MinThreshold: 6,
								MaxThreshold: 500
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x4,
								SignalForm: SignalForm.DCPlus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x4,
								SignalForm: SignalForm.DCMinus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACPlusMinus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.ACMinusPlus,
								MinThreshold: 6,
								MaxThreshold: 300
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.HalfwavePlus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x5,
								SignalForm: SignalForm.HalfwaveMinus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x10,
								SignalForm: SignalForm.DCPlus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
						new RCDThresholdEntry(
								RcdType: RcdType.B,
								CurrentFactor: CurrentFactor.x10,
								SignalForm: SignalForm.DCMinus,
								MinThreshold: 6,
								MaxThreshold: 100
						),
				];
		}
}
