
/*
 * Maps each combination of RCD type, current factor and signal form to the tripping currents
 * listed for it, using a fixed table built once at type initialisation. The static constructor
 * calls GetEntries to fill the shared read-only field, and GetTrippingCurrentsFor scans that field
 * for the one entry whose three keys all match, returning that entry's currents. Nothing writes to
 * the table after start-up, so every lookup sees the same data. A combination absent from the
 * table, or present twice, makes the lookup throw instead of returning an empty result.
 */
namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Positional record forming one table row, keyed by the triple of RcdType, CurrentFactor and
    /// SignalForm, with the currents as its value. Being internal, it stays inside the assembly;
    /// callers of the provider receive only the TrippingCurrents sequence. Record equality would
    /// compare TrippingCurrents by reference, but lookup never relies on it and matches on the
    /// three key members alone. In every row of the table the currents are a leading run of the
    /// ascending series 10, 30, 100, 300, 500, 1000 mA, so a row can be read as a cut-off: the
    /// longer the list, the higher its largest current.
    /// </summary>
    internal record RCDTrippingCurrentEntry(
            RcdType RcdType,
            CurrentFactor CurrentFactor,
            SignalForm SignalForm,
            IEnumerable<RCDTrippingCurrent> TrippingCurrents
        );

    /// <summary>
    /// Static, so there is no instance to configure, and the table is process-wide and identical
    /// for every caller. Lookups are exact, with no fallback to a neighbouring factor or signal
    /// form: asking for RcdType.AC with a half-wave signal form throws, because AC rows list only
    /// ACPlusMinus and ACMinusPlus. RcdType.B is the only type with DCPlus and DCMinus rows and the
    /// only one with the factors x4 and x10, and RcdType.AC has no half-wave rows at any factor.
    /// </summary>
    public static class RCDTrippingCurrentProvider
    {
        /// <summary>
        /// Holds the whole table, filled once by the static constructor and only read afterwards.
        /// Being readonly, the reference cannot be replaced after type initialisation, and because
        /// it is a plain IEnumerable rather than a dictionary, each lookup walks the rows in
        /// declaration order. With the present rows that is a short linear scan; a much larger
        /// table would slow every GetTrippingCurrentsFor call in proportion, since Single must
        /// finish the whole scan to rule out a second match even after it finds the first.
        /// </summary>
        private static readonly IEnumerable<RCDTrippingCurrentEntry> rCDTrippingCurrentEntries;

        /// <summary>
        /// Runs once, before the first access to any static member of the class, so
        /// GetTrippingCurrentsFor can never observe an unfilled field. The runtime serialises type
        /// initialisation across threads, so concurrent first calls do not build the table twice.
        /// If building the table ever threw, the class would be left unusable: every later access
        /// would raise TypeInitializationException rather than retry.
        /// </summary>
        static RCDTrippingCurrentProvider()
        {
            // This assignment is the only write to the field and GetEntries is called just this
            // once, so every row and every currents list is allocated during type initialisation
            // and reused by all later lookups instead of being rebuilt per call.
            rCDTrippingCurrentEntries = GetEntries();
        }

        /// <summary>
        /// Returns the currents listed for the exact triple given. Worked example: (RcdType.B,
        /// CurrentFactor.x10, SignalForm.DCMinus) matches one row and yields 10 mA, 30 mA and 100
        /// mA in that order; (RcdType.A, CurrentFactor.x5, SignalForm.HalfwavePlus) yields 10, 30
        /// and 100 mA, while the same type and factor with ACPlusMinus yields 10, 30, 100 and 300
        /// mA. The result is the row's own sequence, not a copy, so all callers share it;
        /// combinations are not validated up front and an unlisted one simply fails the match.
        /// </summary>
        public static IEnumerable<RCDTrippingCurrent> GetTrippingCurrentsFor(RcdType rcdType, CurrentFactor currentFactor, SignalForm signalForm)
        {
            // Single enforces the table's key rule: it throws InvalidOperationException when no
            // row matches, for example (RcdType.A, CurrentFactor.x4, SignalForm.DCPlus), since x4
            // appears only for type B, and it also throws when two rows match. A row whose three
            // keys repeat an existing one would therefore break every lookup for that triple, not
            // just the new row. A miss never yields null or an empty sequence, so callers that may
            // pass an unlisted combination have to catch the exception. The three comparisons are
            // plain enum equality, so the order of the terms does not change the result.
            return rCDTrippingCurrentEntries.Single(e =>
                    e.RcdType == rcdType
                    && e.CurrentFactor == currentFactor
                    && e.SignalForm == signalForm
                ).TrippingCurrents;
        }

        /// <summary>
        /// Builds the rows grouped by RcdType, then by factor in ascending order, then by signal
        /// form; the grouping only aids reading, since the lookup result does not depend on row
        /// order. Across the rows the currents list shrinks as the factor grows, dropping the
        /// largest values: x0_5 and x1 list all six currents up to 1000 mA, x2 stops at 500 mA, x4
        /// and the AC-form rows of x5 stop at 300 mA, and x10 and the half-wave rows of x5 stop at
        /// 100 mA. So for type A at x5, ACPlusMinus offers four currents but HalfwavePlus only
        /// three.
        /// </summary>
        private static IEnumerable<RCDTrippingCurrentEntry> GetEntries()
        {
            // The collection expression is target-typed to the return type and each new (...) to
            // RCDTrippingCurrentEntry, so rows are written positionally in the record's parameter
            // order: type, factor, signal form, currents. Which signal forms appear depends on
            // type and factor: RcdType.AC has only the two AC forms at every factor; RcdType.A
            // adds both half-wave forms at x1, x2 and x5 but not at x0_5; RcdType.B has AC forms
            // at x0_5, x1, x2 and x5, half-wave forms at x1, x2 and x5, and DC forms at x0_5, x2,
            // x4 and x10. Every existing row lists its currents ascending from 10 mA and has a
            // triple no other row repeats.
            return
            [
                // RcdType.AC
                new (
                    RcdType.AC,
                    CurrentFactor.x0_5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x0_5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x1,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x1,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x2,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x2,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.AC,
                    CurrentFactor.x5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),

                // RcdType.A
                new (
                    RcdType.A,
                    CurrentFactor.x0_5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x0_5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x1,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x1,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x1,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x1,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x2,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x2,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x2,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x2,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x5,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),
                new (
                    RcdType.A,
                    CurrentFactor.x5,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),

                // RcdType.B
                new (
                    RcdType.B,
                    CurrentFactor.x0_5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x0_5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x0_5,
                    SignalForm.DCPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x0_5,
                    SignalForm.DCMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x1,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x1,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x1,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x1,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                        RCDTrippingCurrent._1000mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.DCPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x2,
                    SignalForm.DCMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                        RCDTrippingCurrent._500mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x4,
                    SignalForm.DCPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x4,
                    SignalForm.DCMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x5,
                    SignalForm.ACPlusMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x5,
                    SignalForm.ACMinusPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                        RCDTrippingCurrent._300mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x5,
                    SignalForm.HalfwavePlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x5,
                    SignalForm.HalfwaveMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x10,
                    SignalForm.DCPlus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),
                new (
                    RcdType.B,
                    CurrentFactor.x10,
                    SignalForm.DCMinus,
                    [
                        RCDTrippingCurrent._10mA,
                        RCDTrippingCurrent._30mA,
                        RCDTrippingCurrent._100mA,
                    ]
                ),
            ];
        }
    }
}
