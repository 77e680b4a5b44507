/*
 * Converts single-test steps of an automatic script to and from JSON settings nodes. When writing,
 * FillWith accepts only single-test steps, and FillSingleTestWith hands the typed test to its own
 * FillWith overload before adding a discriminator string under Sense, Test Type or Supply. When
 * reading, ParseSingleTestStep takes the notes from the step's Header and works out the test type
 * from the Header's Function Name plus a sense value found in the settings. It then builds a typed
 * step with an execution count taken from a Loop action or defaulting to 1. Reading changes the
 * input node: every action other than Run Test and Loop is removed from its Actions array, so
 * exactly one action must remain.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Common.Helpers;
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;
using Infrastructure.Helpers;
using Infrastructure.Mappers.SettingsMapping;

namespace Infrastructure.Mappers.AutomaticScripts;

internal static class SingleTestStepExtensions
{
	/// <summary>
	/// Header is a child object of the step node; Note and Function Name are read from inside it.
	/// </summary>
	private const string HeaderKey = "Header";
	private const string NoteKey = "Note";

	/// <summary>
	/// Actions holds the step's action objects, and each action keeps its test settings under
	/// Settings.
	/// </summary>
	private const string FunctionNameKey = "Function Name";
	private const string SettingsKey = "Settings";
	private const string ActionsArrayKey = "Actions";

	/// <summary>
	/// An action's name decides whether it is kept (Run Test or Loop) or removed while parsing.
	/// </summary>
	private const string ActionNameKey = "Action Name";

	/// <summary>
	/// A Loop action carries Iterations in its own Settings and nests the real test action in its
	/// own Actions array.
	/// </summary>
	private const string LoopActionName = "Loop";
	private const string TestExecutionCountKey = "Iterations";


	/// <summary>
	/// Entry point for writing a step's settings into settingsNode; any step that is not a single
	/// test throws instead of leaving the node untouched.
	/// </summary>
	public static void FillWith(this JsonObject settingsNode, AutomaticScriptStep step)
	{
		if (step.Type is StepType.SingleTest)
			FillSingleTestWith(settingsNode, step);
		else
			throw new InvalidOperationException("Method 'FillWith' works only on single test steps of an automatic script.");
	}
	/// <summary>
	/// Each case fills the shared settings first and then sets its discriminator key, so the
	/// discriminator replaces any value the overload may have written under the same key.
	/// </summary>
	private static void FillSingleTestWith(JsonObject settingsNode, AutomaticScriptStep step)
	{
		switch (step.SingleTestType)
		{
			// Phase rotation writes no settings at all; when parsed back it is rebuilt from
			// PhaseRotation.Default.
			case SingleTestType.PhaseRotation:
				break;
			case SingleTestType.ContinuityExternal:
				settingsNode.FillWith(step.GetStep<ContinuityExternal>());
				settingsNode["Sense"] = "External";
				break;
			case SingleTestType.ContinuitySocket:
				settingsNode.FillWith(step.GetStep<ContinuitySocket>());
				settingsNode["Sense"] = "Socket";
				break;
			case SingleTestType.InsulationExternal:
				settingsNode.FillWith(step.GetStep<InsulationExternal>());
				settingsNode["Sense"] = "External";
				break;
			case SingleTestType.InsulationSocket:
				settingsNode.FillWith(step.GetStep<InsulationSocket>());
				settingsNode["Sense"] = "Socket";
				break;
			case SingleTestType.DielectricSingleVoltage:
				settingsNode.FillWith(step.GetStep<DielectricSingleVoltage>());
				break;
			case SingleTestType.DielectricRamp:
				settingsNode.FillWith(step.GetStep<DielectricRamp>());
				break;
			case SingleTestType.RCDNoTrip:
				settingsNode.FillWith(step.GetStep<RCDNoTrip>());
				break;
			case SingleTestType.RCDPulse:
				settingsNode.FillWith(step.GetStep<RCDPulse>());
				break;
			case SingleTestType.RCDRamp:
				settingsNode.FillWith(step.GetStep<RCDRamp>());
				break;
			case SingleTestType.LoopImpedance:
				settingsNode.FillWith(step.GetStep<LoopImpedance>());
				break;
			case SingleTestType.LineImpedance:
				settingsNode.FillWith(step.GetStep<LineImpedance>());
				break;
			case SingleTestType.PowerSocket:
				settingsNode.FillWith(step.GetStep<PowerSocket>());
				settingsNode["Sense"] = "Socket";
				break;
			case SingleTestType.PowerClamp:
				settingsNode.FillWith(step.GetStep<PowerClamp>());
				settingsNode["Sense"] = "Clamp";
				break;
			case SingleTestType.PowerAndLeakage:
				settingsNode.FillWith(step.GetStep<PowerAndLeakage>());
				break;
			case SingleTestType.LeakageDirectSocket:
				settingsNode.FillWith(step.GetStep<LeakageDirectSocket>());
				// Leakage variants share one key whose value combines the probe and the method,
				// such as Socket Direct or Clamp Differential.
				settingsNode["Test Type"] = "Socket Direct";
				break;
			case SingleTestType.LeakageDirectClamp:
				settingsNode.FillWith(step.GetStep<LeakageDirectClamp>());
				settingsNode["Test Type"] = "Clamp Direct";
				break;
			case SingleTestType.LeakageDifferentialSocket:
				settingsNode.FillWith(step.GetStep<LeakageDifferentialSocket>());
				settingsNode["Test Type"] = "Socket Differential";
				break;
			case SingleTestType.LeakageDifferentialClamp:
				settingsNode.FillWith(step.GetStep<LeakageDifferentialClamp>());
				settingsNode["Test Type"] = "Clamp Differential";
				break;
			case SingleTestType.LeakageSubstitution:
				settingsNode.FillWith(step.GetStep<LeakageSubstitution>());
				settingsNode["Test Type"] = "Substitution";
				break;
			case SingleTestType.TouchLeakageSocket:
				settingsNode.FillWith(step.GetStep<TouchLeakageSocket>());
				settingsNode["Sense"] = "Socket";
				break;
			case SingleTestType.TouchLeakageTripod:
				settingsNode.FillWith(step.GetStep<TouchLeakageTripod>());
				settingsNode["Sense"] = "Tripod";
				break;
			// Discharge tests record where the supply comes from under Supply, not under Sense.
			case SingleTestType.DischargeSocket:
				settingsNode.FillWith(step.GetStep<DischargeSocket>());
				settingsNode["Supply"] = "Socket";
				break;
			case SingleTestType.DischargeTripod:
				settingsNode.FillWith(step.GetStep<DischargeTripod>());
				settingsNode["Supply"] = "Tripod";
				break;
			// Reached for test types that have no case above, so an unmapped enum value fails
			// loudly rather than writing partial settings.
			default:
				throw new InvalidOperationException($"Invalid single test '{step.SingleTestType}'.");
		}
	}

	/// <summary>
	/// Reads a step node back into a typed AutomaticScriptStep. The node's Actions array is changed
	/// during parsing.
	/// </summary>
	internal static AutomaticScriptStep ParseSingleTestStep(JsonObject stepNode)
	{
		var stepNotes = GetNotesIn(stepNode);

		return CreateSingleTestStepFrom(stepNode, stepNotes);
	}
	private static string GetNotesIn(JsonObject node)
		=> GetHeaderValue(NoteKey, node);

	/// <summary>
	/// Indexes Header and then the key without a null check, so a missing Header or key ends in an
	/// exception rather than an empty value.
	/// </summary>
	private static string GetHeaderValue(string key, JsonObject node)
		=> node[HeaderKey][key].ToString();

	/// <summary>
	/// GetTestType must run before GetSingleActionNodeIn: it strips the unrelated actions, and
	/// without that step Single would throw whenever a step carried extra actions.
	/// </summary>
	private static AutomaticScriptStep CreateSingleTestStepFrom(JsonObject stepNode, string stepNotes)
	{
		var testType = GetTestType(stepNode);
		var actionNode = GetSingleActionNodeIn(stepNode);

		return CreateSingleTestStepFor(testType, actionNode, stepNotes);
	}

	/// <summary>
	/// The Function Name alone does not always identify the test. For example, a continuity test
	/// needs the sense value from its settings to decide between External and Socket.
	/// </summary>
	private static SingleTestType GetTestType(JsonObject stepNode)
	{
		var testName = GetHeaderValue(FunctionNameKey, stepNode);
		var sense = GetTestSettingsInStep(stepNode).GetSenseIfApplicableFor(testName);
		return testName.ParseSingleTestType(sense);
	}

	/// <summary>
	/// Works through a Loop by recursion: the loop action is treated as a step of its own, its
	/// unrelated actions are stripped, and the settings come from its single inner action.
	/// </summary>
	private static JsonObject GetTestSettingsInStep(JsonObject stepNode)
	{
		stepNode = RemoveUnrelatedActionIfAnyWithin(stepNode);

		return GetTestSettingsInAction(GetSingleActionNodeIn(stepNode));
	}
	/// <summary>
	/// Removes entries in place from the node it was given and returns that same node, so the
	/// caller's JSON is changed too.
	/// </summary>
	private static JsonObject RemoveUnrelatedActionIfAnyWithin(JsonObject stepNode)
	{
		// ToArray takes a snapshot of the matches first, because removing items from the JsonArray
		// while it is still being enumerated would fail.
		foreach (var actionNode in stepNode[ActionsArrayKey].AsArray().Where(IsNotSinlgeTestAction).ToArray())
			stepNode[ActionsArrayKey].AsArray().Remove(actionNode);

		return stepNode;
	}
	/// <summary>
	/// Keeps only Run Test and Loop actions. The name is read without a null check, so an action
	/// with no Action Name throws here.
	/// </summary>
	private static bool IsNotSinlgeTestAction(JsonNode actionNode)
		=> !new[] { "Run Test", LoopActionName }.Contains(actionNode[ActionNameKey].ToString());

	/// <summary>
	/// For a Run Test action the settings are its own Settings object. For a Loop action they come
	/// from the nested action, because the loop's Settings holds only Iterations.
	/// </summary>
	private static JsonObject GetTestSettingsInAction(JsonObject actionNode)
		=> ContainsLoopAction(actionNode)
			? GetTestSettingsInStep(actionNode)
			: actionNode[SettingsKey].AsObject();

	/// <summary>
	/// LINQ Single throws if no action or more than one action is left, which makes one action per
	/// step a precondition.
	/// </summary>
	private static JsonObject GetSingleActionNodeIn(JsonObject stepNode)
		=> stepNode[ActionsArrayKey].AsArray().Single().AsObject();

	/// <summary>
	/// Calling GetTestSettingsInAction again is harmless: the unrelated actions were already
	/// removed, so the loop recursion finds the same single inner action.
	/// </summary>
	private static AutomaticScriptStep CreateSingleTestStepFor(SingleTestType testType, JsonObject actionNode, string stepNotes)
	{
		var settingsNode = GetTestSettingsInAction(actionNode);
		int executionCount = GetTestExecutionCount(actionNode);

		return testType switch
		{
			SingleTestType.ContinuityExternal => AutomaticScriptStep<ContinuityExternal>.FromSingleTestStep(settingsNode.ParseContinuityExternal(), executionCount, stepNotes),
			SingleTestType.ContinuitySocket => AutomaticScriptStep<ContinuitySocket>.FromSingleTestStep(settingsNode.ParseContinuitySocket(), executionCount, stepNotes),
			SingleTestType.InsulationExternal => AutomaticScriptStep<InsulationExternal>.FromSingleTestStep(settingsNode.ParseInsulationExternal(), executionCount, stepNotes),
			SingleTestType.InsulationSocket => AutomaticScriptStep<InsulationSocket>.FromSingleTestStep(settingsNode.ParseInsulationSocket(), executionCount, stepNotes),
			SingleTestType.DielectricSingleVoltage => AutomaticScriptStep<DielectricSingleVoltage>.FromSingleTestStep(settingsNode.ParseDielectricSingleVoltage(), executionCount, stepNotes),
			SingleTestType.DielectricRamp => AutomaticScriptStep<DielectricRamp>.FromSingleTestStep(settingsNode.ParseDielectricRamp(), executionCount, stepNotes),
			SingleTestType.RCDNoTrip => AutomaticScriptStep<RCDNoTrip>.FromSingleTestStep(settingsNode.ParseRCDNoTrip(), executionCount, stepNotes),
			SingleTestType.RCDPulse => AutomaticScriptStep<RCDPulse>.FromSingleTestStep(settingsNode.ParseRCDPulse(), executionCount, stepNotes),
			SingleTestType.RCDRamp => AutomaticScriptStep<RCDRamp>.FromSingleTestStep(settingsNode.ParseRCDRamp(), executionCount, stepNotes),
			SingleTestType.LoopImpedance => AutomaticScriptStep<LoopImpedance>.FromSingleTestStep(settingsNode.ParseLoopImpedance(), executionCount, stepNotes),
			SingleTestType.LineImpedance => AutomaticScriptStep<LineImpedance>.FromSingleTestStep(settingsNode.ParseLineImpedance(), executionCount, stepNotes),
			SingleTestType.PowerSocket => AutomaticScriptStep<PowerSocket>.FromSingleTestStep(settingsNode.ParsePowerSocket(), executionCount, stepNotes),
			SingleTestType.PowerClamp => AutomaticScriptStep<PowerClamp>.FromSingleTestStep(settingsNode.ParsePowerClamp(), executionCount, stepNotes),
			SingleTestType.PowerAndLeakage => AutomaticScriptStep<PowerAndLeakage>.FromSingleTestStep(settingsNode.ParsePowerAndLeakage(), executionCount, stepNotes),
			SingleTestType.LeakageDirectSocket => AutomaticScriptStep<LeakageDirectSocket>.FromSingleTestStep(settingsNode.ParseLeakageDirectSocket(), executionCount, stepNotes),
			SingleTestType.LeakageDirectClamp => AutomaticScriptStep<LeakageDirectClamp>.FromSingleTestStep(settingsNode.ParseLeakageDirectClamp(), executionCount, stepNotes),
			SingleTestType.LeakageDifferentialSocket => AutomaticScriptStep<LeakageDifferentialSocket>.FromSingleTestStep(settingsNode.ParseLeakageDifferentialSocket(), executionCount, stepNotes),
			SingleTestType.LeakageDifferentialClamp => AutomaticScriptStep<LeakageDifferentialClamp>.FromSingleTestStep(settingsNode.ParseLeakageDifferentialClamp(), executionCount, stepNotes),
			SingleTestType.LeakageSubstitution => AutomaticScriptStep<LeakageSubstitution>.FromSingleTestStep(settingsNode.ParseLeakageSubstitution(), executionCount, stepNotes),
			SingleTestType.TouchLeakageSocket => AutomaticScriptStep<TouchLeakageSocket>.FromSingleTestStep(settingsNode.ParseTouchLeakageSocket(), executionCount, stepNotes),
			SingleTestType.TouchLeakageTripod => AutomaticScriptStep<TouchLeakageTripod>.FromSingleTestStep(settingsNode.ParseTouchLeakageTripod(), executionCount, stepNotes),
			SingleTestType.DischargeSocket => AutomaticScriptStep<DischargeSocket>.FromSingleTestStep(settingsNode.ParseDischargeSocket(), executionCount, stepNotes),
			SingleTestType.DischargeTripod => AutomaticScriptStep<DischargeTripod>.FromSingleTestStep(settingsNode.ParseDischargeTripod(), executionCount, stepNotes),
			SingleTestType.PhaseRotation => AutomaticScriptStep<PhaseRotation>.FromSingleTestStep(PhaseRotation.Default, executionCount, stepNotes),
			_ => throw new InvalidOperationException($"Invalid single test type '{testType}'."),
		};
	}

	/// <summary>
	/// A plain Run Test action runs once; only a Loop action supplies a repeat count.
	/// </summary>
	private static int GetTestExecutionCount(JsonObject actionNode)
		=> IsLoopActionNode(actionNode)
			? GetClampedExecutionCount(actionNode)
			: 1;
	/// <summary>
	/// Keeps Iterations in the range 1 to 100. For example, 250 becomes 100, and 0 or a negative
	/// value becomes 1.
	/// </summary>
	private static int GetClampedExecutionCount(JsonObject actionNode)
		=> Math.Clamp(actionNode[SettingsKey][TestExecutionCountKey].ToString().ToInt(), 1, 100);

	private static bool IsLoopActionNode(JsonObject actionNode)
		=> ContainsLoopAction(actionNode);
	private static bool ContainsLoopAction(JsonObject actionNode)
		=> ContainsActionName(LoopActionName, actionNode);
	/// <summary>
	/// The null-conditional means an action with no Action Name counts as not a Loop, instead of
	/// throwing.
	/// </summary>
	private static bool ContainsActionName(string actionName, JsonObject actionNode)
		=> actionNode[ActionNameKey]?.ToString() == actionName;
}
