/*
 * Builds typed steps for an automatic script through static factories. Each factory wraps a step
 * payload together with its kind, how many times it runs, optional notes and, for single tests,
 * the matching single-test kind. Every public factory forwards to the private generic FromStep,
 * which validates the notes and execution count before creating the record, so no instance is
 * returned with values outside those limits. Image and message steps always run once and carry no
 * single-test kind, while visual inspections and single tests take a count from the caller.
 */
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests;
using Domain.Models.VisualInspections;
using Common;
using Common.Logging;

namespace Domain.Models.AutomaticScripts;

/// <summary>
/// Each factory's return type is fixed by its argument type rather than by TStep, so FromImage, for
/// example, returns AutomaticScriptStep&lt;ImageStep&gt; whichever TStep the call is made through.
/// </summary>
public record AutomaticScriptStep<TStep>
	: AutomaticScriptStep
{
	/// <summary>
	/// Private so that instances come only from the factories below, which is what makes validation
	/// always run; FromStep can use it for any T because private access covers every instantiation
	/// of this generic type.
	/// </summary>
	private AutomaticScriptStep() : base() { }

	/// <summary>
	/// Image and message steps pass a fixed execution count of 1, which always satisfies the 1 to
	/// 100 range, and leave SingleTestType null.
	/// </summary>
	public static AutomaticScriptStep<ImageStep> FromImage(ImageStep step, string notes)
		=> FromStep(step, StepType.Image, 1, notes);
	public static AutomaticScriptStep<MessageStep> FromMessage(MessageStep step, string notes)
		=> FromStep(step, StepType.Message, 1, notes);
	/// <summary>
	/// Visual inspections keep the caller's count but still get no single-test kind, since only the
	/// FromSingleTestStep overloads supply one.
	/// </summary>
	public static AutomaticScriptStep<VisualInspection> FromVisualInspection(VisualInspection step, int executionCount, string notes)
		=> FromStep(step, StepType.VisualInspection, executionCount, notes);
	/// <summary>
	/// The FromSingleTestStep overloads are chosen by the compile-time type of the step, and each
	/// pairs its payload with the SingleTestType member of the same name, so a single-test payload
	/// type gets its kind tag only through an overload here.
	/// </summary>
	public static AutomaticScriptStep<ContinuityExternal> FromSingleTestStep(ContinuityExternal step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.ContinuityExternal);
	public static AutomaticScriptStep<ContinuitySocket> FromSingleTestStep(ContinuitySocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.ContinuitySocket);
	public static AutomaticScriptStep<InsulationExternal> FromSingleTestStep(InsulationExternal step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.InsulationExternal);
	public static AutomaticScriptStep<InsulationSocket> FromSingleTestStep(InsulationSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.InsulationSocket);
	public static AutomaticScriptStep<DielectricSingleVoltage> FromSingleTestStep(DielectricSingleVoltage step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.DielectricSingleVoltage);
	public static AutomaticScriptStep<DielectricRamp> FromSingleTestStep(DielectricRamp step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.DielectricRamp);
	public static AutomaticScriptStep<RCDNoTrip> FromSingleTestStep(RCDNoTrip step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.RCDNoTrip);
	public static AutomaticScriptStep<RCDPulse> FromSingleTestStep(RCDPulse step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.RCDPulse);
	public static AutomaticScriptStep<RCDRamp> FromSingleTestStep(RCDRamp step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.RCDRamp);
	public static AutomaticScriptStep<LoopImpedance> FromSingleTestStep(LoopImpedance step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LoopImpedance);
	public static AutomaticScriptStep<LineImpedance> FromSingleTestStep(LineImpedance step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LineImpedance);
	public static AutomaticScriptStep<PowerSocket> FromSingleTestStep(PowerSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.PowerSocket);
	public static AutomaticScriptStep<PowerClamp> FromSingleTestStep(PowerClamp step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.PowerClamp);
	public static AutomaticScriptStep<PowerAndLeakage> FromSingleTestStep(PowerAndLeakage step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.PowerAndLeakage);
	public static AutomaticScriptStep<LeakageDirectSocket> FromSingleTestStep(LeakageDirectSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LeakageDirectSocket);
	public static AutomaticScriptStep<LeakageDirectClamp> FromSingleTestStep(LeakageDirectClamp step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LeakageDirectClamp);
	public static AutomaticScriptStep<LeakageDifferentialSocket> FromSingleTestStep(LeakageDifferentialSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LeakageDifferentialSocket);
	public static AutomaticScriptStep<LeakageDifferentialClamp> FromSingleTestStep(LeakageDifferentialClamp step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LeakageDifferentialClamp);
	public static AutomaticScriptStep<LeakageSubstitution> FromSingleTestStep(LeakageSubstitution step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.LeakageSubstitution);
	public static AutomaticScriptStep<TouchLeakageSocket> FromSingleTestStep(TouchLeakageSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.TouchLeakageSocket);
	public static AutomaticScriptStep<TouchLeakageTripod> FromSingleTestStep(TouchLeakageTripod step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.TouchLeakageTripod);
	public static AutomaticScriptStep<DischargeSocket> FromSingleTestStep(DischargeSocket step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.DischargeSocket);
	public static AutomaticScriptStep<DischargeTripod> FromSingleTestStep(DischargeTripod step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.DischargeTripod);
	public static AutomaticScriptStep<PhaseRotation> FromSingleTestStep(PhaseRotation step, int executionCount, string notes)
		=> FromStep(step, StepType.SingleTest, executionCount, notes, Models.SingleTests.SingleTestType.PhaseRotation);

	#region Factory Methods
	/// <summary>
	/// Validation runs before the object is created, so an invalid count or over-long notes throws
	/// a DomainException and nothing is built; singleTestType stays null for the non-test kinds.
	/// </summary>
	private static AutomaticScriptStep<T> FromStep<T>(T step, StepType type, int executionCount, string notes, SingleTestType? singleTestType = null)
	{
		Vaildate(executionCount, notes);
		return new AutomaticScriptStep<T> { Type = type, ExecutionCount = executionCount, Notes = notes, SingleTestType = singleTestType, Step = step };
	}
	#endregion

	#region Validation
	/// <summary>
	/// Notes are checked before the execution count, so when both are invalid the caller sees the
	/// notes error.
	/// </summary>
	private static void Vaildate(int executionCount, string notes)
	{
		ValidateNotes(notes);
		ValidateExecutionCount(executionCount);
	}
	private static void ValidateNotes(string notes)
	{
		// Null and empty notes are allowed and only length counts, so 200 characters pass and 201
		// throw, with the limit formatted into the message. Unlike the count check, this failure
		// is not logged.
		if (!string.IsNullOrEmpty(notes) && notes.Length > 200)
		{
			throw new DomainException(string.Format(Resources.AutomaticScriptStepNotesExceedsMaxLength, 200));
		}
	}
	private static void ValidateExecutionCount(int executionCount)
	{
		// Both bounds are inclusive: 1 and 100 pass, while 0, negative values or 101 are logged as
		// critical and then rejected.
		int min = 1;
		int max = 100;

		if (executionCount < min || executionCount > max)
		{
			Log.Critical($"Invalid execution count value: {executionCount} for {nameof(AutomaticScriptStep)}. Value must be between {min} and {max}.");
			// The message receives the offending value followed by the bounds, for example 0, 1
			// and 100.
			throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, executionCount, min, max));
		}
	}
	#endregion
}
