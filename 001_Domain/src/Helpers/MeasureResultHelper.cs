/*
 * Builds ready-made MeasureResult objects for each single-measurement kind, for visual inspections
 * and for automatic scripts, using fixed values wherever the caller supplies none. A per-kind
 * builder usually creates a settings object first. It then creates a result object from
 * description, status, execution time, those settings and the measured values, and wraps it
 * through the matching MeasureResult<T> factory. Maybe-typed parameters are nullable with a null
 * default and become Maybe<T>.Nothing before use, because Nothing cannot be written as a parameter
 * default. GetMeasureResults gathers all kinds across several statuses into one list, and builders
 * that read DateTime.Now give different output on each call.
 */
using Common;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.History.VisualInspections;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using CurrentFactor = Domain.Models.SingleTests.SharedTypes.CurrentFactor;

namespace Domain.Helpers;

/// <summary>
/// Every member is static and every call builds its objects anew, so nothing is cached or shared
/// between calls through fields of this class.
/// </summary>
public class MeasureResultHelper
{
	/// <summary>
	/// The RCD defaults are const because an enum constant is a compile-time constant and may
	/// therefore serve as an optional parameter's default, as the RCD builders below use them.
	/// Changing one of these values changes the default of every builder that names it; this one is
	/// used only by GetRCDNoTripMeasureResult.
	/// </summary>
	private const RCDNoTripDuration DefaultTestDuration = RCDNoTripDuration.OneSecond;
	/// <summary>
	/// Used only as the currentFactor default of GetRCDPulseMeasureResult; the no-trip and ramp
	/// builders take no current factor. The name refers to the SharedTypes enum through the alias
	/// declared among the usings.
	/// </summary>
	private const CurrentFactor DefaultCurentFactor = CurrentFactor.x1;
	/// <summary>
	/// Signal-form default shared by all three RCD builders.
	/// </summary>
	private const SignalForm DefaultSignalForm = SignalForm.ACMinusPlus;
	/// <summary>
	/// Tripping-current default shared by all three RCD builders; a different rated current has to
	/// be passed explicitly as selectedTrippingCurrent.
	/// </summary>
	private const RCDTrippingCurrent DefaultSelectedTrippingCurrent = RCDTrippingCurrent._10mA;
	/// <summary>
	/// This is static readonly rather than const because Maybe&lt;double&gt;.Nothing is a member
	/// access, not a compile-time constant. For the same reason it cannot be a parameter default,
	/// so the RCD builders declare maybeVariableCurrentInA as nullable with default null and
	/// replace null with this value before building their settings.
	/// </summary>
	private static readonly Maybe<double> DefaultVariableCurrent = Maybe<double>.Nothing;
	/// <summary>
	/// RCD type default for all three RCD builders.
	/// </summary>
	private const RcdType DefaultRcdType = RcdType.A;
	/// <summary>
	/// Time-delay default for all three RCD builders.
	/// </summary>
	private const RcdTimeDelay DefaultRcdTimeDelay = RcdTimeDelay.G;
	/// <summary>
	/// Fault-voltage-limit default for the RCD builders; the impedance builders further down use
	/// their own 25 V default instead of this one.
	/// </summary>
	private const FaultVoltageLimit DefaultFaultVoltageLimit = FaultVoltageLimit._50V;
	
        /// <summary>
        /// Combines the three private collections in a fixed order: single tests, then visual
        /// inspections, then automatic scripts. With the current arrays that gives 22 builders
        /// times 6 statuses, or 132 single-test results, then 5 visual inspections and 5 automatic
        /// scripts, 142 entries in all. The returned object is a filled List, so enumerating it
        /// twice yields the same instances instead of rebuilding them.
        /// </summary>
        public static IEnumerable<MeasureResult> GetMeasureResults()
        {
            // Filling a concrete list runs every builder exactly once here, so any DateTime.Now
            // readings inside them are taken at this call and stay fixed afterwards.
            var measureResults = new List<MeasureResult>();
            
            // Adding single tests first puts them at indices 0 to 131, grouped by status in the
            // order of the status array in GetSingleTests.
            measureResults.AddRange(GetSingleTests());
            // The visual inspections follow at indices 132 to 136, one per status from Success
            // through NotApplicable.
            measureResults.AddRange(GetVisualInspectionsResult());
            // The automatic script results take the last five positions, indices 137 to 141.
            measureResults.AddRange(GetAutomaticScriptsResult());
            
            return measureResults;
        }
        
        /// <summary>
        /// Produces one automatic script result per entry of the five-status array, so five results
        /// in total. Each comes from the parameterless GetAutomaticScriptResult, so every entry is
        /// built by the same steps and gets its timestamps from DateTime.Now during its own call.
        /// </summary>
        private static IEnumerable<MeasureResult> GetAutomaticScriptsResult()
        {
             var measureResults = new List<MeasureResult>();
            
            // Five statuses; Aborted is not part of this array, unlike the single-test array
            // below.
            foreach (var measureStatus in new []
                     {
                         MeasureStatus.Success, 
                         MeasureStatus.Performed, 
                         MeasureStatus.Failed,
                         MeasureStatus.NotPerformed,
                         MeasureStatus.NotApplicable
                     })
            {
                // Each pass calls the builder again, which rebuilds its nested array of six
                // results.
                measureResults.Add(GetAutomaticScriptResult());
            }
            
            return measureResults;
        }
        
        /// <summary>
        /// One visual inspection per entry of the five-status array. Each carries the hand-written
        /// instruction tree from GetInstructionsResults, with the current status placed in that
        /// tree's first third-level entry.
        /// </summary>
        private static IEnumerable<MeasureResult> GetVisualInspectionsResult()
        {
            var measureResults = new List<MeasureResult>();
            
            foreach (var measureStatus in new []
                     {
                         MeasureStatus.Success, 
                         MeasureStatus.Performed, 
                         MeasureStatus.Failed,
                         MeasureStatus.NotPerformed,
                         MeasureStatus.NotApplicable
                     })
            {
                // With a lone MeasureStatus argument, overload resolution selects
                // GetVisualInspectionResult(MeasureStatus), because the other overload requires
                // name, description and evaluatedAt.
                measureResults.Add(GetVisualInspectionResult(measureStatus));
            }
            
            return measureResults;
        }
        
        /// <summary>
        /// Builds 22 single-test results for each of six statuses, with the status as the outer
        /// loop, so results come grouped by status: the first 22 are Success, the next 22
        /// Performed, and so on through NotApplicable. Within a group the order of the calls below
        /// is kept. Most calls set only the status and sometimes the first string, so every other
        /// setting and measured value comes from the builders' defaults. The line- and
        /// loop-impedance builders are not called here.
        /// </summary>
        private static IEnumerable<MeasureResult> GetSingleTests()
        {
            var measureResults = new List<MeasureResult>();

            // The only status array in the class that includes Aborted, giving six passes instead
            // of five.
            foreach (var measureStatus in new []
                     {
                         MeasureStatus.Success, 
                         MeasureStatus.Performed, 
                         MeasureStatus.Failed,
                         MeasureStatus.Aborted, 
                         MeasureStatus.NotPerformed,
                         MeasureStatus.NotApplicable
                     })
            {
                // Uses the default-settings variant, so the settings come from
                // ContinuityExternal.CreateWithDefaults and every measured value ends up as
                // Maybe.Nothing.
                measureResults.Add(GetContinuityExternalMeasureResultWithDefaultSettings(
                                   "ContinuityExternal desc", status: measureStatus));
                // Same pattern for the socket kind; ContinuitySocket.CreateWithDefaults supplies
                // the settings.
                measureResults.Add(GetContinuitySocketMeasureResultWithDefaultSettings("ContinuitySocket desc",
                                   status: measureStatus));
                // Insulation external with settings from InsulationExternal.CreateWithDefaults;
                // name and description keep their empty-string defaults.
                measureResults.Add(GetInsulationExternalMeasureResultWithDefaultSettings(status: measureStatus));
                // Insulation socket with settings from InsulationSocket.CreateWithDefaults and all
                // measured values as Nothing.
                measureResults.Add(GetInsulationSocketMeasureResultWithDefaultSettings(status: measureStatus));
                // The dielectric builders take plain doubles and ints, so every measured value of
                // this result is wrapped as a present value: zero by default, except 50 Hz for the
                // input frequency.
                measureResults.Add(GetDielectricSingleVoltageMeasureResult("Di Electric signal Voltage",
                                  status: measureStatus));
                // Dielectric ramp with its numeric defaults: 100 V starting and nominal voltage,
                // 60 s ramp up and down, 120 s test time.
                measureResults.Add(GetDielectricRampMeasureResult(status: measureStatus));
                // RCD no-trip with all settings taken from the constants at the top of the class.
                measureResults.Add(GetRCDNoTripMeasureResult(status: measureStatus));
                // RCD ramp with the same constant defaults and a 60 s trip time.
                measureResults.Add(GetRCDRampMeasureResult(status: measureStatus));
                // RCD pulse with the constant defaults, including the default current factor.
                measureResults.Add(GetRCDPulseMeasureResult(status: measureStatus));
                // Discharge socket; both of its time settings fall back to 3 s because none is
                // passed.
                measureResults.Add(GetDischargeSocketMeasureResult("DischargeSocket desc", status: measureStatus));
                // Discharge tripod; only its maximum discharge time applies, again falling back to
                // 3 s.
                measureResults.Add(GetDischargeTripodMeasureResult("DischargeSocket desc", status: measureStatus));
                // The first positional argument lands in the name parameter of
                // GetTouchLeakageSocketMeasureResult; the Timer and Unweighted values passed by
                // name equal that builder's own defaults.
                measureResults.Add(GetTouchLeakageSocketMeasureResult("RCD Ramp", status: measureStatus, stopCriterionType: StopCriterionType.Timer, standard: TouchLeakageStandard.Unweighted));
                // Tripod touch leakage; with the Timer default its stop duration becomes 10 s.
                measureResults.Add(GetTouchLeakageTripodMeasureResult("RCD Ramp", status: measureStatus));
                // Name and description are passed positionally in that order.
                measureResults.Add(GetPowerAndLeakageMeasureResult("PowerAndLeakage","PowerAndLeakage desc", status: measureStatus));
                // The string goes into description. executedAt stays default, which this builder
                // replaces with DateTime.Now.
                measureResults.Add(GetLeakageDirectSocketMeasureResult("DDD", status: measureStatus));
                // Direct clamp leakage, which also replaces a default executedAt with
                // DateTime.Now.
                measureResults.Add(GetLeakageDirectClampMeasureResult("DDD", status: measureStatus));
                // Differential socket leakage, whose builder passes executedAt through unchanged,
                // so this result carries default(DateTime).
                measureResults.Add(GetLeakageDifferentialSocketMeasureResult("DDD", status: measureStatus));
                // Differential clamp leakage, which replaces a default executedAt with
                // DateTime.Now.
                measureResults.Add(GetLeakageDifferentialClampMeasureResult("DDD", status: measureStatus));
                // Substitution leakage, which derives a 9 s stop duration and uses DateTime.Now as
                // its time.
                measureResults.Add(GetLeakageSubstitutionMeasureResult("DDD", status: measureStatus));
                // Power clamp with a single-phase network and a 60 s timer stop criterion.
                measureResults.Add(GetPowerClampMeasureResult("PowerClmap", "PowerClmap desc", status: measureStatus));
                // Power socket with a 60 s timer stop criterion.
                measureResults.Add(GetPowerSocketMeasureResult("PowerSocket","PowerSocket desc", status: measureStatus));
                // Phase rotation has no settings object, and every measured value here becomes
                // Nothing.
                measureResults.Add(GetPhaseRotationResult("PowerClmap","PowerClmap desc", status: measureStatus));
            }

            return measureResults;
        }

        /// <summary>
        /// Full-control builder for external continuity: every setting is a parameter, unlike the
        /// default-settings variant. Omitted Maybe arguments become Nothing. With no arguments at
        /// all, it yields a Success result at default(DateTime) with 100 mA nominal current, a
        /// Timer stop criterion and two wires, and no limits, measured values or elapsed time.
        /// </summary>
        public static MeasureResult GetContinuityExternalMeasureResult(
            string description = "ContinuityExternal desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            NominalCurrent nominalCurrent = NominalCurrent._100mA,
            Maybe<double>? lowResistanceInOhm = null,
            Maybe<double>? highResistanceInOhm = null,
            Maybe<double>? compensationResistanceInOhm= null,
            Maybe<TimeSpan>? stopCriterionDuration = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            WireType wireType = WireType.TwoWires,
            Maybe<WiresSection>? wiresSection = null,
            Maybe<double>? resistanceInOhm=null,
            Maybe<double>? appliedVoltageInVolt=null,
            Maybe<double>? currentInAmpere=null,
            Maybe<double>? maxResistanceInOhm=null,
            Maybe<double>? initialInputVoltageInVolt=null, 
            Maybe<double>? initialInputVoltageFrequenceInHertz=null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // These two are coalesced by reassignment and then passed as the locals below; the
            // other Maybe arguments are coalesced inline in the calls. Either way, an omitted
            // value reaches the constructors as Nothing.
            stopCriterionDuration = stopCriterionDuration ?? Maybe<TimeSpan>.Nothing;
            wiresSection = wiresSection ?? Maybe<WiresSection>.Nothing;
           
            // The settings constructor takes nominal current, low and high resistance limits,
            // compensation resistance, stop duration, stop type, wire type and wire section, in
            // that order.
            var settings = new ContinuityExternal(nominalCurrent,
                                                  lowResistanceInOhm ?? Maybe<double>.Nothing,
                                                  highResistanceInOhm ?? Maybe<double>.Nothing,
                                                  compensationResistanceInOhm ?? Maybe<double>.Nothing,
                                                  stopCriterionDuration	, stopCriterionType, wireType, wiresSection);
            
            // The result constructor takes description, status and executedAt before the settings,
            // then the measured values. Swapping two Maybe<double> arguments would still compile,
            // so this order has to match the constructor's.
            var singleTestResult = new ContinuityExternalResult(description, status, executedAt, settings, 
                   resistanceInOhm ?? Maybe<double>.Nothing,
                   appliedVoltageInVolt ?? Maybe<double>.Nothing,
                   currentInAmpere?? Maybe<double>.Nothing,
                   maxResistanceInOhm ?? Maybe<double>.Nothing,
                   initialInputVoltageInVolt ?? Maybe<double>.Nothing,
                   initialInputVoltageFrequenceInHertz?? Maybe<double>.Nothing,
                   elapsedTime ?? Maybe<TimeSpan>.Nothing);
            
            // Wraps through the single-test factory, with the concrete result type as the generic
            // argument.
            return MeasureResult<ContinuityExternalResult>.FromSingleTest(singleTestResult);
        }
        
        /// <summary>
        /// Takes no nominal current, limits or stop criterion: the settings always come from
        /// ContinuityExternal.CreateWithDefaults, and only identification, status, time and
        /// measured values vary. Construction is delegated to GetContinuityExternalResult, and this
        /// method only wraps what it returns.
        /// </summary>
        public static MeasureResult GetContinuityExternalMeasureResultWithDefaultSettings(
            string description = "ContinuityExternal desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success, 
            Maybe<WiresSection>? wiresSection = null,
            Maybe<double>? resistanceInOhm=null,
            Maybe<double>? appliedVoltageInVolt=default,
            Maybe<double>? currentInAmpere=default,
            Maybe<double>? maxResistanceInOhm=default,
            Maybe<double>? initialInputVoltageInVolt=default, 
            Maybe<double>? initialInputVoltageFrequenceInHertz=null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Arguments are forwarded by position, in the same order as this method's own
            // parameters.
            var singleTest = GetContinuityExternalResult(description, executedAt, status, wiresSection,
                                                   resistanceInOhm, appliedVoltageInVolt,currentInAmpere,
                                                   maxResistanceInOhm,initialInputVoltageInVolt,
                                                   initialInputVoltageFrequenceInHertz, elapsedTime);
            
            return MeasureResult<ContinuityExternalResult>.FromSingleTest(singleTest);
        }

	    /// <summary>
	    /// Builds the unwrapped ContinuityExternalResult; each null measured value is turned into
	    /// Nothing inline.
	    /// </summary>
	    private static ContinuityExternalResult GetContinuityExternalResult(string description = "ContinuityExternal desc", DateTime executedAt = default, MeasureStatus status = MeasureStatus.Success,
		    Maybe<WiresSection>? wiresSection = null, Maybe<double>? resistanceInOhm = null,
		    Maybe<double>? appliedVoltageInVolt = null, Maybe<double>? currentInAmpere = null, Maybe<double>? maxResistanceInOhm = null,
		    Maybe<double>? initialInputVoltageInVolt = null, Maybe<double>? initialInputVoltageFrequenceInHertz = null,
		    Maybe<TimeSpan>? elapsedTime = null)
	    {
		    // Settings are created on each call from CreateWithDefaults, independent of every
		    // argument.
		    var settings = ContinuityExternal.CreateWithDefaults();
		    
		    return new ContinuityExternalResult(description, status, executedAt, settings, 
			    resistanceInOhm ?? Maybe<double>.Nothing,
			    appliedVoltageInVolt ?? Maybe<double>.Nothing,
			    currentInAmpere?? Maybe<double>.Nothing,
			    maxResistanceInOhm ?? Maybe<double>.Nothing,
			    initialInputVoltageInVolt ?? Maybe<double>.Nothing,
			    initialInputVoltageFrequenceInHertz?? Maybe<double>.Nothing,
			    elapsedTime ?? Maybe<TimeSpan>.Nothing);
	    }

        /// <summary>
        /// Socket counterpart with an extra option: a caller may pass a complete ContinuitySocket
        /// through settings. If no settings object is passed, one is assembled from the
        /// nominal-current, limit and stop-criterion parameters, with omitted Maybe values turned
        /// into Nothing.
        /// </summary>
        public static MeasureResult GetContinuitySocketMeasureResult(
            string description = "ContinuitySocket desc", DateTime executedAt = default, MeasureStatus status = MeasureStatus.Success,
            NominalCurrent nominalCurrent = NominalCurrent._100mA, Maybe<double>? lowResistanceInOhm = null,
            Maybe<double>? highResistanceInOhm = null, Maybe<double>? compensationResistanceInOhm = null,
            Maybe<TimeSpan>? stopCriterionDuration = null, StopCriterionType stopCriterionType = StopCriterionType.Timer,
            Maybe<double>? resistanceInOhm = null, Maybe<double>? appliedVoltageInVolt = null, Maybe<double>? currentInAmpere = null,
            Maybe<double>? maxResistanceInOhm = null, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = null,
            Maybe<TimeSpan>? elapsedTime = null, ContinuitySocket? settings = null)
        {
	        // ??= assigns only when settings is null. A supplied settings object therefore wins:
	        // passing both settings and lowResistanceInOhm keeps the settings object's own low
	        // limit, and the separate parameters are not consulted.
	        settings ??= GetContinuitySocket(nominalCurrent, lowResistanceInOhm ?? Maybe<double>.Nothing, highResistanceInOhm ?? Maybe<double>.Nothing,
		        compensationResistanceInOhm ?? Maybe<double>.Nothing, stopCriterionDuration ?? Maybe<TimeSpan>.Nothing, stopCriterionType);
			
            // The measured values are passed on still nullable, because GetContinuitySocketResult
            // does the coalescing.
            var singleTestResult = GetContinuitySocketResult(settings, description, executedAt, status, 
	            resistanceInOhm, appliedVoltageInVolt, currentInAmpere, 
	            maxResistanceInOhm,  inputVoltageInVolt,
	            inputVoltageFrequenceInHertz,  elapsedTime);
            
            return MeasureResult<ContinuitySocketResult>.FromSingleTest(singleTestResult);
        }

	    /// <summary>
	    /// Same as the builder above, but the settings always come from
	    /// ContinuitySocket.CreateWithDefaults, created anew on each call.
	    /// </summary>
	    public static MeasureResult GetContinuitySocketMeasureResultWithDefaultSettings(string description = "ContinuitySocket desc", DateTime executedAt = default,
		    MeasureStatus status = MeasureStatus.Success,
		    Maybe<double>? resistanceInOhm = null, Maybe<double>? appliedVoltageInVolt = default, Maybe<double>? currentInAmpere = default,
		    Maybe<double>? maxResistanceInOhm = default, Maybe<double>? inputVoltageInVolt = default,
		    Maybe<double>? inputVoltageFrequenceInHertz = default, Maybe<TimeSpan>? elapsedTime = default)
	    {
		    var result = GetContinuitySocketResult(ContinuitySocket.CreateWithDefaults(), description, executedAt, status, resistanceInOhm, appliedVoltageInVolt,
				currentInAmpere, maxResistanceInOhm, inputVoltageInVolt, inputVoltageFrequenceInHertz, elapsedTime);
		    
		    return MeasureResult<ContinuitySocketResult>.FromSingleTest(result);
	    }

	    /// <summary>
	    /// Thin wrapper over the ContinuitySocket constructor. Its parameters are non-nullable
	    /// Maybe values, so callers coalesce first, as GetContinuitySocketMeasureResult does.
	    /// </summary>
	    private static ContinuitySocket GetContinuitySocket(NominalCurrent selectedNominalCurrent, Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm,
		    Maybe<double> compensationResistanceInOhm, Maybe<TimeSpan> stopCriterionDuration, StopCriterionType stopCriterionType)
	    {
			return new ContinuitySocket(selectedNominalCurrent, lowResistanceInOhm, highResistanceInOhm,
				compensationResistanceInOhm, stopCriterionDuration, stopCriterionType);
	    }

	    /// <summary>
	    /// Shared by both socket builders. settings is required and comes first, so it cannot be
	    /// omitted while every other argument can. Each null measured value becomes Nothing before
	    /// the constructor call.
	    /// </summary>
	    public static ContinuitySocketResult GetContinuitySocketResult(ContinuitySocket settings,
		    string description = "ContinuitySocket desc", DateTime executedAt = default, MeasureStatus status = MeasureStatus.Success,
		    Maybe<double>? resistanceInOhm = null, Maybe<double>? appliedVoltageInVolt = null, Maybe<double>? currentInAmpere = null,
		    Maybe<double>? maxResistanceInOhm = null, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = null,
		    Maybe<TimeSpan>? elapsedTime = null)
	    {
		    return new ContinuitySocketResult(
			    description, status, executedAt, settings, 
			    resistanceInOhm ?? Maybe<double>.Nothing, 
			    appliedVoltageInVolt ?? Maybe<double>.Nothing,
			    currentInAmpere?? Maybe<double>.Nothing, 
			    maxResistanceInOhm ?? Maybe<double>.Nothing,
			    inputVoltageInVolt ?? Maybe<double>.Nothing,
			    inputVoltageFrequenceInHertz?? Maybe<double>.Nothing, 
			    elapsedTime ?? Maybe<TimeSpan>.Nothing);
	    }

        /// <summary>
        /// Insulation external builder with explicit settings, defaulting to a 100 V nominal
        /// voltage, a Timer stop criterion and no limits or duration. Settings come from
        /// GetInsulationExternal and the unwrapped result from GetInsulationExternalResult.
        /// </summary>
        public static MeasureResult GetInsulationExternalMeasureResult(
            string name = "",
            string description = "", DateTime executedAt = default,
            Maybe<double>? lowResistanceInOhm = null,
            Maybe<double>? highResistanceInOhm = null, NominalVoltage nominalVoltage = NominalVoltage._100V,
            StopCriterionType stopCriterionType = StopCriterionType.Timer, MeasureStatus status = MeasureStatus.Success,
            Maybe<TimeSpan>? duration = null, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = null,
            Maybe<double>? currentInAmpere = null, Maybe<double>? resistanceInOhm = null, Maybe<double>? appliedVoltageInVolt = null,
            Maybe<TimeSpan>? elapsedTime = null)
        {
            // The two limits and the duration are coalesced here because GetInsulationExternal
            // takes non-nullable Maybe values.
            var settings = GetInsulationExternal(lowResistanceInOhm ?? Maybe<double>.Nothing, highResistanceInOhm ?? Maybe<double>.Nothing, nominalVoltage, stopCriterionType, duration ?? Maybe<TimeSpan>.Nothing);

            // Arguments follow the helper's order of resistance, current, applied voltage, input
            // voltage, frequency, elapsed time and settings. The helper reorders them for the
            // constructor, so new arguments must follow the helper's order, not the constructor's.
            var singleTestResult = GetInsulationExternalResult(name, description, executedAt, status, resistanceInOhm, currentInAmpere, appliedVoltageInVolt, inputVoltageInVolt, inputVoltageFrequenceInHertz, elapsedTime, settings);

            return MeasureResult<InsulationExternalResult>.FromSingleTest(singleTestResult);
        }
        
	    /// <summary>
	    /// Default-settings variant: InsulationExternal.CreateWithDefaults supplies the settings,
	    /// and only name, description, time, status and measured values vary.
	    /// </summary>
	    public static MeasureResult GetInsulationExternalMeasureResultWithDefaultSettings(string name = "",
		    string description = "", DateTime executedAt = default,  StopCriterionType stopCriterionType = StopCriterionType.Timer,
		    MeasureStatus status = MeasureStatus.Success, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = default,
		    Maybe<double>? currentInAmpere = default, Maybe<double>? resistanceInOhm = default, Maybe<double>? appliedVoltageInVolt = default,
		    Maybe<TimeSpan>? elapsedTime = null)
	    {
		    var defaultSettings = InsulationExternal.CreateWithDefaults();
		    
		    var singleTestResult = GetInsulationExternalResult(name, description, executedAt, status, resistanceInOhm, currentInAmpere, appliedVoltageInVolt, inputVoltageInVolt, inputVoltageFrequenceInHertz, elapsedTime,
			    defaultSettings);

		    return MeasureResult<InsulationExternalResult>.FromSingleTest(singleTestResult);
	    }

	    /// <summary>
	    /// Thin wrapper around the InsulationExternal constructor. It receives values already
	    /// coalesced by its caller.
	    /// </summary>
	    private static InsulationExternal GetInsulationExternal(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm, NominalVoltage nominalVoltage,
		    StopCriterionType stopCriterionType, Maybe<TimeSpan> duration)
	    {
		    var settings = new InsulationExternal(lowResistanceInOhm, highResistanceInOhm, nominalVoltage, stopCriterionType, duration);
		    
		    return settings;
	    }

	    /// <summary>
	    /// Coalesces each nullable measured value to Nothing. Its parameter order of resistance,
	    /// current, applied voltage differs from the constructor's order of resistance, applied
	    /// voltage, current. This method does the mapping, so callers keep to its own order.
	    /// </summary>
	    private static InsulationExternalResult GetInsulationExternalResult(string name, string description, DateTime executedAt, MeasureStatus status, Maybe<double>? resistanceInOhm,
		    Maybe<double>? currentInAmpere, Maybe<double>? appliedVoltageInVolt, Maybe<double>? inputVoltageInVolt,
		    Maybe<double>? inputVoltageFrequenceInHertz, Maybe<TimeSpan>? elapsedTime, InsulationExternal settings)
	    {
		    var singleTestResult =
			    new InsulationExternalResult(description, status, executedAt, settings,
				    resistanceInOhm ?? Maybe<double>.Nothing,
				    appliedVoltageInVolt ?? Maybe<double>.Nothing,
				    currentInAmpere ?? Maybe<double>.Nothing, inputVoltageInVolt ?? Maybe<double>.Nothing,
				    inputVoltageFrequenceInHertz ?? Maybe<double>.Nothing,
				    elapsedTime ?? Maybe<TimeSpan>.Nothing);
		    
		    return singleTestResult;
	    }

        /// <summary>
        /// Socket counterpart of GetInsulationExternalMeasureResult with the same defaults. Here
        /// the measured values are coalesced before the helper, which then passes them through
        /// unchanged.
        /// </summary>
        public static MeasureResult GetInsulationSocketMeasureResult( 
            string description = "", DateTime executedAt = default, Maybe<double>? lowResistanceInOhm = null,
            Maybe<double>? highResistanceInOhm = null, NominalVoltage nominalVoltage = NominalVoltage._100V,
            StopCriterionType stopCriterionType = StopCriterionType.Timer, MeasureStatus status = MeasureStatus.Success,
            Maybe<TimeSpan>? duration = null, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = null,
            Maybe<double>? currentInAmpere = null, Maybe<double>? resistanceInOhm = null, Maybe<double>? appliedVoltageInVolt = null,
            Maybe<TimeSpan>? elapsedTime = null)
        {
            // Limits and duration are coalesced for GetInsulationSocket, which takes non-nullable
            // Maybe values.
            var settings = GetInsulationSocket(lowResistanceInOhm ?? Maybe<double>.Nothing, highResistanceInOhm ?? Maybe<double>.Nothing, nominalVoltage, stopCriterionType, duration ?? Maybe<TimeSpan>.Nothing);
            
            // The helper expects frequency first, then resistance, current, input voltage, applied
            // voltage, elapsed time and settings; keep to that order when adding arguments.
            var singleTestResult = GetInsulationSocketResult(description, executedAt, status, inputVoltageFrequenceInHertz ?? Maybe<double>.Nothing, resistanceInOhm ?? Maybe<double>.Nothing, currentInAmpere ?? Maybe<double>.Nothing, inputVoltageInVolt ?? Maybe<double>.Nothing, appliedVoltageInVolt ?? Maybe<double>.Nothing, elapsedTime ?? Maybe<TimeSpan>.Nothing, settings);

            return MeasureResult<InsulationSocketResult>.FromSingleTest(singleTestResult);
        }
        
        /// <summary>
        /// Default-settings variant: InsulationSocket.CreateWithDefaults supplies the settings, and
        /// the measured values are coalesced here before reaching the helper.
        /// </summary>
        public static MeasureResult GetInsulationSocketMeasureResultWithDefaultSettings( 
            string description = "", DateTime executedAt = default, Maybe<double>? lowResistanceInOhm = null,
            Maybe<double>? highResistanceInOhm = null, NominalVoltage nominalVoltage = NominalVoltage._100V,
            StopCriterionType stopCriterionType = StopCriterionType.Timer, MeasureStatus status = MeasureStatus.Success,
            Maybe<TimeSpan>? duration = null, Maybe<double>? inputVoltageInVolt = null, Maybe<double>? inputVoltageFrequenceInHertz = default,
            Maybe<double>? currentInAmpere = default, Maybe<double>? resistanceInOhm = default, Maybe<double>? appliedVoltageInVolt = default,
            Maybe<TimeSpan>? elapsedTime = default)
        {
            // Settings are created on each call.
            var defaultSettings =  InsulationSocket.CreateWithDefaults();
            
            var result = GetInsulationSocketResult(description, executedAt, status, inputVoltageFrequenceInHertz ?? Maybe<double>.Nothing, resistanceInOhm ?? Maybe<double>.Nothing, currentInAmpere ?? Maybe<double>.Nothing, inputVoltageInVolt ?? Maybe<double>.Nothing, appliedVoltageInVolt ?? Maybe<double>.Nothing, elapsedTime ?? Maybe<TimeSpan>.Nothing, defaultSettings);

            return MeasureResult<InsulationSocketResult>.FromSingleTest(result);
        }
	    
	    /// <summary>
	    /// Thin wrapper around the InsulationSocket constructor, fed with already coalesced values.
	    /// </summary>
	    private static InsulationSocket GetInsulationSocket(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm, NominalVoltage nominalVoltage,
		    StopCriterionType stopCriterionType, Maybe<TimeSpan> duration)
	    {
		    var settings = new InsulationSocket(lowResistanceInOhm, highResistanceInOhm, nominalVoltage, stopCriterionType, duration);
		    
		    return settings;
	    }

	    /// <summary>
	    /// Does no coalescing of its own, because both callers hand over values already turned into
	    /// Nothing when omitted. It reorders its arguments into the constructor's order:
	    /// resistance, applied voltage, current, input voltage, frequency, elapsed time.
	    /// </summary>
	    private static InsulationSocketResult GetInsulationSocketResult(string description, DateTime executedAt, MeasureStatus status, Maybe<double>? inputVoltageFrequenceInHertz,
		    Maybe<double>? resistanceInOhm, Maybe<double>? currentInAmpere, Maybe<double>? inputVoltageInVolt, Maybe<double>? appliedVoltageInVolt,
		    Maybe<TimeSpan>? elapsedTime, InsulationSocket settings)
	    {
		    var singleTestResult =
			    new InsulationSocketResult(description, status, executedAt, settings,
				    resistanceInOhm,
				    appliedVoltageInVolt,
				    currentInAmpere, inputVoltageInVolt,
				    inputVoltageFrequenceInHertz,
				    elapsedTime);
		    
		    return singleTestResult;
	    }

	    /// <summary>
	    /// Dielectric single-voltage builder with plain numeric parameters, so every limit and
	    /// measured value is present, never Nothing. Defaults: limits of 0 and 0.01 A, 100 V
	    /// nominal, 120 s stop duration, zero readings, 50 Hz input frequency and zero elapsed
	    /// time.
	    /// </summary>
	    public static MeasureResult GetDielectricSingleVoltageMeasureResult(
            string description = "Di Electric signal Voltage", DateTime executedAt = default, MeasureStatus status = MeasureStatus.Success,
            double lowIntensityInA = 0.000, 
            double highIntensityInA = 0.01, int nominalVoltageInVolt = 100,
            int stopCriterionDurationInSeconds = 120,

            double currentInAmpere = 0.000, 
            double appliedVoltageInVolt = 0.000,
            double maxCurrentInAmpere = 0.000,
            double inputVoltageInVolt = 0.000,
            double inputVoltageFrequenceInHertz = 50.000,
            int elapsedTimeInSeconds = 0)
        {
            // The settings helper wraps the two limits and converts the stop duration from
            // seconds.
            var settings = GetDielectricSingleVoltage(
                lowIntensityInA,
                highIntensityInA,
                nominalVoltageInVolt,
                stopCriterionDurationInSeconds);

            // Measured values follow the helper's order: current, applied voltage, maximum
            // current, input voltage, frequency, elapsed seconds, then settings.
            var singleTestResult = GetDielectricSingleVoltageResult(
                description,
                executedAt,
                status,
                currentInAmpere,
                appliedVoltageInVolt,
                maxCurrentInAmpere,
                inputVoltageInVolt,
                inputVoltageFrequenceInHertz,
                elapsedTimeInSeconds,
                settings);
            
            return MeasureResult<DielectricSingleVoltageResult>.FromSingleTest(singleTestResult);
        }

        /// <summary>
        /// Wraps both current limits with Maybe&lt;double&gt;.From, so these settings always carry
        /// two limits; this builder cannot express an absent limit.
        /// </summary>
        private static DielectricSingleVoltage GetDielectricSingleVoltage(double lowIntensityInA,
                                                                          double highIntensityInA,
                                                                          int nominalVoltageInVolt,
                                                                          int stopCriterionDurationInSeconds)
        {
            // Whole seconds become a TimeSpan, for example 120 becomes two minutes. There is no
            // range check, so a negative count gives a negative span.
            var stopCriterionDuration = TimeSpan.FromSeconds(stopCriterionDurationInSeconds);
            
            return new DielectricSingleVoltage(Maybe<double>.From(lowIntensityInA),
                                               Maybe<double>.From(highIntensityInA),
                                               nominalVoltageInVolt,
                                               stopCriterionDuration);
        }

        /// <summary>
        /// Wraps every reading as a present value and turns elapsed seconds into a TimeSpan.
        /// </summary>
        private static DielectricSingleVoltageResult GetDielectricSingleVoltageResult(string description,
                                                                                      DateTime executedAt,
                                                                                      MeasureStatus status,
                                                                                      double currentInAmpere,
                                                                                      double appliedVoltageInVolt,
                                                                                      double maxCurrentInAmpere,
                                                                                      double inputVoltageInVolt,
                                                                                      double inputVoltageFrequenceInHertz,
                                                                                      int elapsedTimeInSeconds,
                                                                                      DielectricSingleVoltage settings)
        {
            // An elapsed time of 0 becomes a present TimeSpan.Zero, not Nothing.
            var elapsedTime = Maybe<TimeSpan>.From(TimeSpan.FromSeconds(elapsedTimeInSeconds));

            return new DielectricSingleVoltageResult(description,
                                                     status,
                                                     executedAt,
                                                     settings,
                                                     Maybe<double>.From(currentInAmpere),
                                                     Maybe<double>.From(appliedVoltageInVolt),
                                                     Maybe<double>.From(maxCurrentInAmpere),
                                                     Maybe<double>.From(inputVoltageInVolt),
                                                     Maybe<double>.From(inputVoltageFrequenceInHertz),
                                                     elapsedTime);
        }

        /// <summary>
        /// Dielectric ramp builder with plain numeric parameters. Defaults: limits of 0 and 0.01 A,
        /// 100 V start and nominal voltage, 60 s ramp up, 60 s ramp down and 120 s test time. Its
        /// measured-value parameters list frequency first, but they are passed to the helper by
        /// name of position below, not in this declaration order.
        /// </summary>
        public static MeasureResult GetDielectricRampMeasureResult(
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            double lowIntensityInA = 0.000,
            double highIntensityInA = 0.01,
            int startingVoltageInVolt = 100,
            int nominalVoltageInVolt = 100,
            int rampUpDurationInSeconds = 60,
            int rampDownDurationInSeconds = 60,
            int testDurationInSeconds = 120,

            double inputVoltageFrequenceInHertz = 50.000,
            double currentInAmpere = 0.000,
            double inputVoltageInVolt = 0.000,
            double appliedVoltageInVolt = 0.000,
            double maxCurrentInAmpere = 0.000,
            int elapsedTimeInSeconds = 0)
        {
            // Settings helper receives the voltages as ints and the three durations as whole
            // seconds.
            var settings = GetDielectricRamp(
                lowIntensityInA,
                highIntensityInA,
                startingVoltageInVolt,
                nominalVoltageInVolt,
                rampUpDurationInSeconds,
                rampDownDurationInSeconds,
                testDurationInSeconds);

            // Readings are passed in the helper's order: current, applied voltage, maximum
            // current, input voltage, frequency, elapsed seconds.
            var result = GetDielectricRampResult(
                description,
                executedAt,
                status,
                currentInAmpere,
                appliedVoltageInVolt,
                maxCurrentInAmpere,
                inputVoltageInVolt,
                inputVoltageFrequenceInHertz,
                elapsedTimeInSeconds,
                settings);

            return MeasureResult<DielectricRampResult>.FromSingleTest(result);
        }

        /// <summary>
        /// Converts the three durations from seconds; with the defaults that gives a one-minute
        /// ramp up, a one-minute ramp down and a two-minute test. Both limits are always present.
        /// </summary>
        private static DielectricRamp GetDielectricRamp(
            double lowIntensityInA,
            double highIntensityInA,
            int startingVoltageInVolt,
            int nominalVoltageInVolt,
            int rampUpDurationInSeconds,
            int rampDownDurationInSeconds,
            int testDurationInSeconds)
        {
            return new DielectricRamp(
                Maybe<double>.From(lowIntensityInA),
                Maybe<double>.From(highIntensityInA),
                startingVoltageInVolt,
                nominalVoltageInVolt,
                TimeSpan.FromSeconds(rampUpDurationInSeconds),
                TimeSpan.FromSeconds(rampDownDurationInSeconds),
                TimeSpan.FromSeconds(testDurationInSeconds)
            );
        }

        /// <summary>
        /// Wraps each reading as present, in the same order the constructor receives them.
        /// </summary>
        private static DielectricRampResult GetDielectricRampResult(
            string description,
            DateTime executedAt,
            MeasureStatus status,
            double currentInAmpere,
            double appliedVoltageInVolt,
            double maxCurrentInAmpere,
            double inputVoltageInVolt,
            double inputVoltageFrequenceInHertz,
            int elapsedTimeInSeconds,
            DielectricRamp settings)
        {
            // Elapsed whole seconds become a present TimeSpan, even when zero.
            var elapsedTime = Maybe<TimeSpan>.From(TimeSpan.FromSeconds(elapsedTimeInSeconds));

            return new DielectricRampResult(
                description,
                status,
                executedAt,
                settings,
                Maybe<double>.From(currentInAmpere),
                Maybe<double>.From(appliedVoltageInVolt),
                Maybe<double>.From(maxCurrentInAmpere),
                Maybe<double>.From(inputVoltageInVolt),
                Maybe<double>.From(inputVoltageFrequenceInHertz),
                elapsedTime
            );
        }
        
        /// <summary>
        /// RCD no-trip builder: settings come from enum parameters that default to the class
        /// constants, plus an optional variable current. The measured line-neutral, line-PE and
        /// neutral-PE voltages, frequency and fault voltage are plain doubles, all 0 by default,
        /// wrapped as present values. This result type receives no elapsed or trip time.
        /// </summary>
        public static MeasureResult GetRCDNoTripMeasureResult(
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            RCDNoTripDuration testDuration = DefaultTestDuration,
            SignalForm signalForm = DefaultSignalForm,
            RCDTrippingCurrent selectedTrippingCurrent = DefaultSelectedTrippingCurrent,
            Maybe<double>? maybeVariableCurrentInA = null,
            RcdType rcdType = DefaultRcdType,
            RcdTimeDelay rcdTimeDelay = DefaultRcdTimeDelay,
            FaultVoltageLimit faultVoltageLimit = DefaultFaultVoltageLimit,
            double voltageLineNeutral= 0.000,
            double voltageLineToProtectiveEarth= 0.000,
            double voltageNeutralToProtectiveEarth= 0.000,
            double frequence= 0.000,
            double faultVoltage= 0.000)
        {

            // Null means omitted and becomes DefaultVariableCurrent, which is Nothing.
            maybeVariableCurrentInA = maybeVariableCurrentInA ?? DefaultVariableCurrent;
            
            // Settings order: test duration, signal form, tripping current, variable current, RCD
            // type, time delay, fault voltage limit.
            var settings = new RCDNoTrip(
                testDuration,
                signalForm,
                selectedTrippingCurrent,
                maybeVariableCurrentInA,
                rcdType,
                rcdTimeDelay,
                faultVoltageLimit);

            // Five present readings, in the order listed in the parameter list.
            var result = new RCDNoTripResult(
                description,
                status,
                executedAt,
                settings,
                Maybe<double>.From(voltageLineNeutral),
                Maybe<double>.From(voltageLineToProtectiveEarth),
                Maybe<double>.From(voltageNeutralToProtectiveEarth),
                Maybe<double>.From(frequence),
                Maybe<double>.From(faultVoltage));
            
            return MeasureResult<RCDNoTripResult>.FromSingleTest(result);
        }

        /// <summary>
        /// RCD ramp builder: its settings lack the test duration of the no-trip kind. Its result
        /// adds a trip current before the voltages and a trip time at the end, derived from whole
        /// seconds (60 by default, so one minute).
        /// </summary>
        public static MeasureResult GetRCDRampMeasureResult(
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            SignalForm signalForm = DefaultSignalForm,
            RCDTrippingCurrent selectedTrippingCurrent = DefaultSelectedTrippingCurrent,
            Maybe<double>? maybeVariableCurrentInA = null,
            RcdType rcdType = DefaultRcdType,
            RcdTimeDelay rcdTimeDelay = DefaultRcdTimeDelay,
            FaultVoltageLimit faultVoltageLimit = DefaultFaultVoltageLimit,
            double tripCurrent= 0.000,
            double voltageLineNeutral= 0.000,
            double voltageLineToProtectiveEarth= 0.000,
            double voltageNeutralToProtectiveEarth= 0.000,
            double frequence= 0.000,
            double faultVoltage= 0.000,
            int timeTripInSeconds= 60)
        {
            // Omitted variable current becomes Nothing, as in the no-trip builder.
            maybeVariableCurrentInA = maybeVariableCurrentInA ?? DefaultVariableCurrent;

            // Settings order: signal form, tripping current, variable current, RCD type, time
            // delay, fault voltage limit.
            var settings = new RCDRamp(
                signalForm,
                selectedTrippingCurrent,
                maybeVariableCurrentInA,
                rcdType,
                rcdTimeDelay,
                faultVoltageLimit);
            
            // Trip current comes first among the readings, and the trip time last as a present
            // TimeSpan.
            var result = new RCDRampResult(
                description,
                status,
                executedAt,
                settings,
                Maybe<double>.From(tripCurrent),
                Maybe<double>.From(voltageLineNeutral),
                Maybe<double>.From(voltageLineToProtectiveEarth),
                Maybe<double>.From(voltageNeutralToProtectiveEarth),
                Maybe<double>.From(frequence),
                Maybe<double>.From(faultVoltage),
                Maybe<TimeSpan>.From(TimeSpan.FromSeconds(timeTripInSeconds)));
            
            return MeasureResult<RCDRampResult>.FromSingleTest(result);
        }

        /// <summary>
        /// RCD pulse builder: its settings start with a current factor defaulting to
        /// DefaultCurentFactor. Its result has no trip current but does end with a trip time, 60 s
        /// by default.
        /// </summary>
        public static MeasureResult GetRCDPulseMeasureResult(
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            CurrentFactor currentFactor = DefaultCurentFactor,
            SignalForm signalForm = DefaultSignalForm,
            RCDTrippingCurrent selectedTrippingCurrent = DefaultSelectedTrippingCurrent,
            Maybe<double>? maybeVariableCurrentInA = null,
            RcdType rcdType = DefaultRcdType,
            RcdTimeDelay rcdTimeDelay = DefaultRcdTimeDelay,
            FaultVoltageLimit faultVoltageLimit = DefaultFaultVoltageLimit,
            double voltageLineNeutral= 0.000,
            double voltageLineToProtectiveEarth= 0.000,
            double voltageNeutralToProtectiveEarth= 0.000,
            double frequence= 0.000,
            double faultVoltage= 0.000,
            int timeTripInSeconds= 60)
        {
            // Omitted variable current becomes Nothing.
            maybeVariableCurrentInA = maybeVariableCurrentInA ?? DefaultVariableCurrent;

            // The current factor precedes the settings shared with the other RCD kinds.
            var settings = new RCDPulse(
                currentFactor,
                signalForm,
                selectedTrippingCurrent,
                maybeVariableCurrentInA,
                rcdType,
                rcdTimeDelay,
                faultVoltageLimit);
            
            // Five present readings followed by the trip time converted from whole seconds.
            var result = new RCDPulseResult(
                description,
                status,
                executedAt,
                settings,
                Maybe<double>.From(voltageLineNeutral),
                Maybe<double>.From(voltageLineToProtectiveEarth),
                Maybe<double>.From(voltageNeutralToProtectiveEarth),
                Maybe<double>.From(frequence),
                Maybe<double>.From(faultVoltage),
                Maybe<TimeSpan>.From(TimeSpan.FromSeconds(timeTripInSeconds)));
            
            return MeasureResult<RCDPulseResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Discharge socket builder. A TimeSpan parameter can only default to zero, so zero is read
        /// as "not given" and replaced by 3 s. The Maybe measured values are coalesced through
        /// explicit null checks.
        /// </summary>
        public static MeasureResult GetDischargeSocketMeasureResult(string description = "DischargeSocket desc", DateTime executedAt = default,
	        MeasureStatus status = MeasureStatus.Success, DischargeVoltage dischargeVoltage = DischargeVoltage._34V,
	        DischargeMeasureType dischargeMeasureType = DischargeMeasureType.Socket, TimeSpan maximumDischargeTime = default,
	        TimeSpan duration = default, Maybe<TimeSpan>? dischargeDuration = null, Maybe<double>? voltageLineNeutral = null,
	        Maybe<double>? peakVoltage = null, Maybe<double>? initialSupplyVoltage = null)
        {
	        // default(TimeSpan) is zero, so an explicit TimeSpan.Zero cannot be told apart from
	        // omission: duration TimeSpan.FromSeconds(5) stays 5 s, while TimeSpan.Zero or no
	        // argument becomes 3 s.
	        duration = duration != default ? duration : TimeSpan.FromSeconds(3);
	        // Same zero-means-omitted rule for the maximum discharge time.
	        maximumDischargeTime = maximumDischargeTime != default ? maximumDischargeTime : TimeSpan.FromSeconds(3);

	        // Built after both substitutions, so the settings always receive non-zero times.
	        var settings = new DischargeSocket(dischargeVoltage, dischargeMeasureType, maximumDischargeTime, duration);
	        // The conditional form behaves like ?? elsewhere: null becomes Nothing, and a supplied
	        // Maybe is kept as it is.
	        dischargeDuration = dischargeDuration != null ? dischargeDuration : Maybe<TimeSpan>.Nothing;
	        voltageLineNeutral = voltageLineNeutral != null ? voltageLineNeutral : Maybe<double>.Nothing;
	        peakVoltage = peakVoltage != null ? peakVoltage : Maybe<double>.Nothing;
	        initialSupplyVoltage = initialSupplyVoltage != null ? initialSupplyVoltage : Maybe<double>.Nothing;

	        // Readings order: discharge duration, line-neutral voltage, peak voltage, initial
	        // supply voltage.
	        var result = new DischargeSocketResult(description, status, executedAt, settings, dischargeDuration, voltageLineNeutral, peakVoltage, initialSupplyVoltage);

	        return MeasureResult<DischargeSocketResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Discharge tripod builder: only the discharge voltage and maximum discharge time form its
        /// settings, with no measure type or duration.
        /// </summary>
        public static MeasureResult GetDischargeTripodMeasureResult(string description = "DischargeSocket desc", DateTime executedAt = default,
	        MeasureStatus status = MeasureStatus.Success, DischargeVoltage dischargeVoltage = DischargeVoltage._34V,
	        TimeSpan maximumDischargeTime = default, Maybe<TimeSpan>? dischargeDuration = null, Maybe<double>? voltageLineNeutral = null,
	        Maybe<double>? peakVoltage = null, Maybe<double>? initialSupplyVoltage = null)
        {
	        // Zero, including omission, becomes 3 s.
	        maximumDischargeTime = maximumDischargeTime != default ? maximumDischargeTime : TimeSpan.FromSeconds(3);

	        // Settings receive a maximum discharge time that is never zero.
	        var settings = new DischargeTripod(dischargeVoltage, maximumDischargeTime);
	        // Each omitted reading becomes Nothing, in the same order as the socket variant.
	        dischargeDuration = dischargeDuration != null ? dischargeDuration : Maybe<TimeSpan>.Nothing;
	        voltageLineNeutral = voltageLineNeutral != null ? voltageLineNeutral : Maybe<double>.Nothing;
	        peakVoltage = peakVoltage != null ? peakVoltage : Maybe<double>.Nothing;
	        initialSupplyVoltage = initialSupplyVoltage != null ? initialSupplyVoltage : Maybe<double>.Nothing;
		    
	        var result = new DischargeTripodResult(description, status, executedAt, settings, dischargeDuration, voltageLineNeutral, peakVoltage, initialSupplyVoltage);

	        return MeasureResult<DischargeTripodResult>.FromSingleTest(result);
        }


        /// <summary>
        /// Touch leakage socket builder: thresholds, stop duration and delay are Maybe values
        /// coalesced to Nothing, and the three fault switches all default to true. The stop
        /// duration is taken exactly as passed, independent of stopCriterionType, unlike the tripod
        /// builder, which derives it.
        /// </summary>
        public static MeasureResult GetTouchLeakageSocketMeasureResult(
            string name = "RCD Ramp",
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            Maybe<double>? aCThresholdCurrentInA = null,
            Maybe<double>? dCThresholdCurrentInA = null,
            Maybe<double>? maxThresholdCurrentInA = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            Maybe<TimeSpan>? stopCriterionDuration = null,
            Maybe<TimeSpan>? delay = null,
            TouchLeakageStandard standard = TouchLeakageStandard.Unweighted,
            bool PE_Fault = true,
            bool neutralFault = true,
            bool lN_Inversion = true,
            Maybe<double>? maximumCurrent = null,
            Maybe<double>? currentAC = null,
            Maybe<double>? currentDC = null,
            Maybe<double>? peakCurrent = null,
            Maybe<double>? inputVoltageFrequence = null,
            Maybe<double>? InputVoltage = null)
        {
            // Settings inputs are coalesced before the settings constructor.
            aCThresholdCurrentInA = aCThresholdCurrentInA != null ? aCThresholdCurrentInA : Maybe<double>.Nothing;
            dCThresholdCurrentInA = dCThresholdCurrentInA != null ? dCThresholdCurrentInA : Maybe<double>.Nothing;
            maxThresholdCurrentInA = maxThresholdCurrentInA != null ? maxThresholdCurrentInA : Maybe<double>.Nothing;
            stopCriterionDuration = stopCriterionDuration != null ? stopCriterionDuration : Maybe<TimeSpan>.Nothing;
            delay = delay != null ? delay : Maybe<TimeSpan>.Nothing;

            // Settings order: AC, DC and max thresholds, stop type, stop duration, delay,
            // standard, PE fault, neutral fault, LN inversion. The three booleans are positional,
            // so swapping them would still compile.
            var settings = new TouchLeakageSocket(
                aCThresholdCurrentInA,
                dCThresholdCurrentInA,
                maxThresholdCurrentInA,
                stopCriterionType,
                stopCriterionDuration,
                delay,
                standard,
                PE_Fault,
                neutralFault,
                lN_Inversion);

            // Readings are coalesced after the settings are built; the two steps do not depend on
            // each other.
            maximumCurrent = maximumCurrent != null ? maximumCurrent : Maybe<double>.Nothing;
            currentAC = currentAC != null ? currentAC : Maybe<double>.Nothing;
            currentDC = currentDC != null ? currentDC : Maybe<double>.Nothing;
            peakCurrent = peakCurrent != null ? peakCurrent : Maybe<double>.Nothing;
            inputVoltageFrequence = inputVoltageFrequence != null ? inputVoltageFrequence : Maybe<double>.Nothing;
            InputVoltage = InputVoltage != null ? InputVoltage : Maybe<double>.Nothing;

            // Readings order: maximum current, AC current, DC current, peak current, input
            // frequency, input voltage.
            var result = new TouchLeakageSocketResult(
                description,
                status,
                executedAt,
                settings,
                maximumCurrent,
                currentAC,
                currentDC,
                peakCurrent,
                inputVoltageFrequence,
                InputVoltage);

            return MeasureResult<TouchLeakageSocketResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Touch leakage tripod builder: thresholds and readings are plain doubles, always wrapped
        /// as present, with 0.01 A as the default for each threshold. The stop duration is derived
        /// from stopCriterionType.
        /// </summary>
        public static MeasureResult GetTouchLeakageTripodMeasureResult(
            string name = "RCD Ramp",
            string description = "",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            double aCThresholdCurrentInA = 0.01,
            double dCThresholdCurrentInA = 0.01,
            double maxThresholdCurrentInA = 0.01,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            int stopCriterionDurationInSeconds = 10,
            TouchLeakageStandard standard = TouchLeakageStandard.Unweighted,
            double maximumCurrent = 0.000,
            double currentAC = 0.000,
            double currentDC = 0.000,
            double peakCurrent = 0.000,
            double inputVoltageFrequence = 0.000,
            double InputVoltage = 0.000)
        {
            // With Timer and the default of 10, this gives a present 10 s; any other stop
            // criterion gives Nothing and the seconds value is ignored.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer
                ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds))
                : Maybe<TimeSpan>.Nothing;

            // Settings order: AC, DC and max thresholds, stop type, derived stop duration,
            // standard.
            var settings = new TouchLeakageTripod(
                Maybe<double>.From(aCThresholdCurrentInA),
                Maybe<double>.From(dCThresholdCurrentInA),
                Maybe<double>.From(maxThresholdCurrentInA),
                stopCriterionType,
                stopCriterionDuration,
                standard);

            // Each reading is wrapped as present, so a zero is a present zero rather than Nothing.
            var result = new TouchLeakageTripodResult(
                description,
                status,
                executedAt,
                settings,
                Maybe<double>.From(maximumCurrent),
                Maybe<double>.From(currentAC),
                Maybe<double>.From(currentDC),
                Maybe<double>.From(peakCurrent),
                Maybe<double>.From(InputVoltage),
                Maybe<double>.From(inputVoltageFrequence));

            return MeasureResult<TouchLeakageTripodResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Direct socket leakage builder: the thresholds are Maybe values, the stop duration and
        /// delay are derived from stopCriterionType and LN_Inversion, and a default executedAt is
        /// replaced by the current local time.
        /// </summary>
        public static MeasureResult GetLeakageDirectSocketMeasureResult(
            string description = "DDD",
            MeasureStatus status = MeasureStatus.Success,
            DateTime executedAt = default,
            Maybe<double>? lowThresholdCurrentInA = null,
            Maybe<double>? highThresholdCurrentInA = null,
            TouchLeakageStandard standard = TouchLeakageStandard.Unweighted,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            int stopCriterionDurationInSeconds = 9,
            bool LN_Inversion = true,
            int delayInSeconds = 5,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerInWatt = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Omitted thresholds become Nothing.
            lowThresholdCurrentInA = lowThresholdCurrentInA == null ? Maybe<double>.Nothing : lowThresholdCurrentInA;
            highThresholdCurrentInA = highThresholdCurrentInA == null ? Maybe<double>.Nothing : highThresholdCurrentInA;

            // Timer with the default 9 gives a present 9 s; any other type gives Nothing.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer
                ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds))
                : Maybe<TimeSpan>.Nothing;

            // The delay depends on LN_Inversion, not on the stop type: true with the default 5
            // gives a present 5 s, while false gives Nothing whatever delayInSeconds says.
            var delay = LN_Inversion
                ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(delayInSeconds))
                : Maybe<TimeSpan>.Nothing;

            // default(DateTime) equals DateTime.MinValue, so an explicit MinValue is also replaced
            // by DateTime.Now, read in local time at this call.
            executedAt = executedAt == default ? DateTime.Now : executedAt;
            
            // Omitted readings become Nothing.
            currentInAmpere = currentInAmpere == null ? Maybe<double>.Nothing : currentInAmpere;
            powerInWatt = powerInWatt == null ? Maybe<double>.Nothing : powerInWatt;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt == null ? Maybe<double>.Nothing : voltageLineNeutralInVolt;
            elapsedTime = elapsedTime == null ? Maybe<TimeSpan>.Nothing : elapsedTime;
            
            // Settings order: low and high thresholds, stop type, stop duration, delay, standard,
            // LN inversion. The flag is stored itself as well as shaping the delay.
            var settings = new LeakageDirectSocket(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration, delay, standard, LN_Inversion);

            // Readings order: current, power, line-neutral voltage, elapsed time.
            var result = new LeakageDirectSocketResult(description, status, executedAt, settings,
                currentInAmpere, powerInWatt, voltageLineNeutralInVolt, elapsedTime);
                
            return MeasureResult<LeakageDirectSocketResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Direct clamp leakage builder: no standard, delay or LN inversion. Otherwise it uses the
        /// same rules as the socket variant: Timer gives 9 s, and a default time becomes
        /// DateTime.Now.
        /// </summary>
        public static MeasureResult GetLeakageDirectClampMeasureResult(
            string description = "DDD",
            MeasureStatus status = MeasureStatus.Success,
            DateTime executedAt = default,
            Maybe<double>? lowThresholdCurrentInA = null,
            Maybe<double>? highThresholdCurrentInA = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            int stopCriterionDurationInSeconds = 9,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerInWatt = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Omitted thresholds become Nothing.
            lowThresholdCurrentInA = lowThresholdCurrentInA == null ? Maybe<double>.Nothing : lowThresholdCurrentInA;
            highThresholdCurrentInA = highThresholdCurrentInA == null ? Maybe<double>.Nothing : highThresholdCurrentInA;

            // Timer gives a present duration from the seconds value, and other types give Nothing.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer
                ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds))
                : Maybe<TimeSpan>.Nothing;

            // A default executedAt becomes the local time of this call.
            executedAt = executedAt == default ? DateTime.Now : executedAt;
            
            // Omitted readings become Nothing.
            currentInAmpere = currentInAmpere == null ? Maybe<double>.Nothing : currentInAmpere;
            powerInWatt = powerInWatt == null ? Maybe<double>.Nothing : powerInWatt;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt == null ? Maybe<double>.Nothing : voltageLineNeutralInVolt;
            elapsedTime = elapsedTime == null ? Maybe<TimeSpan>.Nothing : elapsedTime;
            
            // Settings hold four values: two thresholds, stop type and stop duration.
            var settings = new LeakageDirectClamp(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration);

            // Readings order matches the direct socket result.
            var result = new LeakageDirectClampResult(description, status, executedAt, settings,
                currentInAmpere, powerInWatt, voltageLineNeutralInVolt, elapsedTime);
                
            return MeasureResult<LeakageDirectClampResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Differential socket leakage builder: stop duration and delay are taken directly as Maybe
        /// values, not derived from stopCriterionType or LN_Inversion. executedAt passes through
        /// unchanged, so an omitted time stays default(DateTime). Nulls are coalesced inline.
        /// </summary>
        public static MeasureResult GetLeakageDifferentialSocketMeasureResult(
            string description = "DDD",
            MeasureStatus status = MeasureStatus.Success,
            DateTime executedAt = default,
            Maybe<double>? lowThresholdCurrentInA = null,
            Maybe<double>? highThresholdCurrentInA=null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            Maybe<TimeSpan>? stopCriterionDuration = null,
            bool LN_Inversion = true,
            Maybe<TimeSpan>? delay = null,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerInWatt = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Settings order: thresholds, stop type, stop duration, delay, LN inversion.
            var settings = new LeakageDifferentialSocket(lowThresholdCurrentInA ?? Maybe<double>.Nothing, highThresholdCurrentInA ?? Maybe<double>.Nothing, 
                stopCriterionType, stopCriterionDuration ?? Maybe<TimeSpan>.Nothing, delay ?? Maybe<TimeSpan>.Nothing, LN_Inversion);

            // Readings order: current, power, line-neutral voltage, elapsed time.
            var result = new LeakageDifferentialSocketResult(description, status, executedAt, settings,
                currentInAmpere ?? Maybe<double>.Nothing, powerInWatt ?? Maybe<double>.Nothing, voltageLineNeutralInVolt ?? Maybe<double>.Nothing, elapsedTime ?? Maybe<TimeSpan>.Nothing);
                
            return MeasureResult<LeakageDifferentialSocketResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Differential clamp leakage builder: the stop duration is taken as passed, and a default
        /// executedAt becomes DateTime.Now.
        /// </summary>
        public static MeasureResult GetLeakageDifferentialClampMeasureResult(
            string description = "DDD",
            MeasureStatus status = MeasureStatus.Success,
            DateTime executedAt = default,
            Maybe<double>? lowThresholdCurrentInA = null,
            Maybe<double>? highThresholdCurrentInA=null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            Maybe<TimeSpan>? stopCriterionDuration = null,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerInWatt = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Same rule as the direct builders: the default time becomes the local time of this
            // call.
            executedAt = executedAt == default ? DateTime.Now : executedAt;
            
            // Readings are coalesced here; the ?? in the constructor call below then finds no null
            // values.
            currentInAmpere = currentInAmpere == null ? Maybe<double>.Nothing : currentInAmpere;
            powerInWatt = powerInWatt == null ? Maybe<double>.Nothing : powerInWatt;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt == null ? Maybe<double>.Nothing : voltageLineNeutralInVolt;
            elapsedTime = elapsedTime == null ? Maybe<TimeSpan>.Nothing : elapsedTime;
            
            // Settings hold the two thresholds, stop type and stop duration.
            var settings = new LeakageDifferentialClamp(lowThresholdCurrentInA ?? Maybe<double>.Nothing, highThresholdCurrentInA ?? Maybe<double>.Nothing, 
                stopCriterionType, stopCriterionDuration ?? Maybe<TimeSpan>.Nothing);

            var result = new LeakageDifferentialClampResult(description, status, executedAt, settings,
                currentInAmpere ?? Maybe<double>.Nothing, powerInWatt ?? Maybe<double>.Nothing, voltageLineNeutralInVolt ?? Maybe<double>.Nothing, elapsedTime ?? Maybe<TimeSpan>.Nothing);
                
            return MeasureResult<LeakageDifferentialClampResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Substitution leakage builder, shaped like the direct clamp: the stop duration is derived
        /// from seconds, and a default time becomes DateTime.Now.
        /// </summary>
        public static MeasureResult GetLeakageSubstitutionMeasureResult(
            string description = "DDD",
            MeasureStatus status = MeasureStatus.Success,
            DateTime executedAt = default,
            Maybe<double>? lowThresholdCurrentInA = null,
            Maybe<double>? highThresholdCurrentInA=null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            int stopCriterionDurationInSeconds = 9,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerInWatt = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<TimeSpan>? elapsedTime =null)
        {
            // Omitted thresholds become Nothing.
            lowThresholdCurrentInA = lowThresholdCurrentInA == null ? Maybe<double>.Nothing : lowThresholdCurrentInA;
            highThresholdCurrentInA = highThresholdCurrentInA == null ? Maybe<double>.Nothing : highThresholdCurrentInA;
            
            // Timer with the default 9 gives a present 9 s; other types give Nothing.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer
                ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds))
                : Maybe<TimeSpan>.Nothing;
            
            // The default time becomes the local time of this call.
            executedAt = executedAt == default ? DateTime.Now : executedAt;
            
            // Omitted readings become Nothing.
            currentInAmpere = currentInAmpere == null ? Maybe<double>.Nothing : currentInAmpere;
            powerInWatt = powerInWatt == null ? Maybe<double>.Nothing : powerInWatt;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt == null ? Maybe<double>.Nothing : voltageLineNeutralInVolt;
            elapsedTime = elapsedTime == null ? Maybe<TimeSpan>.Nothing : elapsedTime;
            
            // Settings hold the two thresholds, stop type and stop duration.
            var settings = new LeakageSubstitution(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration);

            var result = new LeakageSubstitutionResult(description, status, executedAt, settings,
                currentInAmpere, powerInWatt, voltageLineNeutralInVolt, elapsedTime);
                
            return MeasureResult<LeakageSubstitutionResult>.FromSingleTest(result);
        }

        /// <summary>
        /// Power and leakage builder: every threshold and reading is an optional Maybe.
        /// GetPowerAndLeakage builds the settings and GetPowerAndLeakageResult the result, and both
        /// turn null into Nothing. The stop duration and delay are taken as passed, not derived
        /// from the stop type or the LN inversion flag.
        /// </summary>
        public static MeasureResult GetPowerAndLeakageMeasureResult(
            string name = "PowerAndLeakage",
            string description = "PowerAndLeakage desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            Maybe<double>? currentLimitLowInA = null,
            Maybe<double>? currentLimitHighInA = null,
            Maybe<double>? currentLimitDiffLowInA = null,
            Maybe<double>? currentLimitDiffHighInA = null,
            Maybe<double>? activePowerThresholdLowInW = null,
            Maybe<double>? activePowerThresholdHighInW = null,
            Maybe<double>? apparentPowerThresholdLowInVA = null,
            Maybe<double>? apparentPowerThresholdHighInVA = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            Maybe<TimeSpan>? stopCriterionDuration = null,
            Maybe<TimeSpan>? delay = null,
            TouchLeakageStandard standard = TouchLeakageStandard.Unweighted,
            bool lN_Inversion = true,
            Maybe<double>? differentialCurrentInAmpere = null,
            Maybe<double>? apparentPowerInVoltAmpere = null,
            Maybe<double>? activePowerInWatt = null,
            Maybe<double>? totalHarmonicDistortionCurrentInAmpere = null,
            Maybe<double>? totalHarmonicDistortionVoltageInVolt = null,
            Maybe<double>? touchCurrentInAmpere = null,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? powerFactor = null,
            Maybe<double>? frequencyInHertz = null,
            Maybe<TimeSpan>? elapsedTime = null)
        {
            // Forwards the settings inputs still nullable; coalescing happens in the helper.
            var settings = GetPowerAndLeakage(
                currentLimitLowInA,
                currentLimitHighInA,
                currentLimitDiffLowInA,
                currentLimitDiffHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDuration,
                delay,
                standard,
                lN_Inversion);

            // Forwards the readings still nullable, in the helper's declared order.
            var result = GetPowerAndLeakageResult(
                name,
                description,
                executedAt,
                status,
                differentialCurrentInAmpere,
                apparentPowerInVoltAmpere,
                activePowerInWatt,
                totalHarmonicDistortionCurrentInAmpere,
                totalHarmonicDistortionVoltageInVolt,
                touchCurrentInAmpere,
                currentInAmpere,
                powerFactor,
                frequencyInHertz,
                elapsedTime,
                settings);

            return MeasureResult<PowerAndLeakageResult>.FromSingleTest(result);
        }

        /// <summary>
        /// Coalesces each reading and builds the result. Order: differential current, apparent
        /// power, active power, current THD, voltage THD, touch current, current, power factor,
        /// frequency, elapsed time.
        /// </summary>
        private static PowerAndLeakageResult GetPowerAndLeakageResult(
            string name,
            string description,
            DateTime executedAt,
            MeasureStatus status,
            Maybe<double>? differentialCurrentInAmpere,
            Maybe<double>? apparentPowerInVoltAmpere,
            Maybe<double>? activePowerInWatt,
            Maybe<double>? totalHarmonicDistortionCurrent,
            Maybe<double>? totalHarmonicDistortionVoltage,
            Maybe<double>? touchCurrentInAmpere,
            Maybe<double>? currentInAmpere,
            Maybe<double>? powerFactor,
            Maybe<double>? frequencyInHertz,
            Maybe<TimeSpan>? elapsedTime,
            PowerAndLeakage settings)
        {
            return new PowerAndLeakageResult(
                description,
                status,
                executedAt,
                settings,
                differentialCurrentInAmpere ?? Maybe<double>.Nothing,
                apparentPowerInVoltAmpere ?? Maybe<double>.Nothing,
                activePowerInWatt ?? Maybe<double>.Nothing,
                totalHarmonicDistortionCurrent ?? Maybe<double>.Nothing,
                totalHarmonicDistortionVoltage ?? Maybe<double>.Nothing,
                touchCurrentInAmpere ?? Maybe<double>.Nothing,
                currentInAmpere ?? Maybe<double>.Nothing,
                powerFactor ?? Maybe<double>.Nothing,
                frequencyInHertz ?? Maybe<double>.Nothing,
                elapsedTime ?? Maybe<TimeSpan>.Nothing);
        }

        /// <summary>
        /// Coalesces the eight thresholds, the stop duration and the delay; standard and LN
        /// inversion pass through unchanged.
        /// </summary>
        private static PowerAndLeakage GetPowerAndLeakage(
            Maybe<double>? currentLimitLowInA,
            Maybe<double>? currentLimitHighInA,
            Maybe<double>? currentLimitDiffLowInA,
            Maybe<double>? currentLimitDiffHighInA,
            Maybe<double>? activePowerThresholdLowInW,
            Maybe<double>? activePowerThresholdHighInW,
            Maybe<double>? apparentPowerThresholdLowInVA,
            Maybe<double>? apparentPowerThresholdHighInVA,
            StopCriterionType stopCriterionType,
            Maybe<TimeSpan>? stopCriterionDuration,
            Maybe<TimeSpan>? delay,
            TouchLeakageStandard standard,
            bool lN_Inversion)
        {
            return new PowerAndLeakage(
                currentLimitLowInA ?? Maybe<double>.Nothing,
                currentLimitHighInA ?? Maybe<double>.Nothing,
                currentLimitDiffLowInA ?? Maybe<double>.Nothing,
                currentLimitDiffHighInA ?? Maybe<double>.Nothing,
                activePowerThresholdLowInW ?? Maybe<double>.Nothing,
                activePowerThresholdHighInW ?? Maybe<double>.Nothing,
                apparentPowerThresholdLowInVA ?? Maybe<double>.Nothing,
                apparentPowerThresholdHighInVA ?? Maybe<double>.Nothing,
                stopCriterionType,
                stopCriterionDuration ?? Maybe<TimeSpan>.Nothing,
                delay ?? Maybe<TimeSpan>.Nothing,
                standard,
                lN_Inversion);
        }
        
        /// <summary>
        /// Power socket builder: thresholds and readings are optional Maybe values, the stop
        /// duration is a double in seconds (60 by default), and elapsed time is whole seconds.
        /// Settings and result come from GetPowerSocket and GetPowerSocketResult.
        /// </summary>
        public static MeasureResult GetPowerSocketMeasureResult(
            string name = "PowerSocket",
            string description = "PowerSocket desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            Maybe<double>? currentLimitLowInA = null,
            Maybe<double>? currentLimitHighInA = null,
            Maybe<double>? activePowerThresholdLowInW = null,
            Maybe<double>? activePowerThresholdHighInW = null,
            Maybe<double>? apparentPowerThresholdLowInVA = null,
            Maybe<double>? apparentPowerThresholdHighInVA = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            double stopCriterionDurationInSeconds = 60.000,
            Maybe<double>? apparentPowerInVoltAmpere = null,
            Maybe<double>? activePowerInWatt = null,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<double>? frequencyInHertz = null,
            Maybe<double>? powerFactor = null,
            Maybe<double>? cosineOfPhaseShift = null,
            Maybe<double>? totalHarmonicDistortionVoltage = null,
            Maybe<double>? totalHarmonicDistortionCurrent = null,
            int elapsedTimeInSeconds = 0)
        {
            // Hands the raw stop-duration seconds to the helper, which decides from the stop type
            // whether a duration exists.
            var settings = GetPowerSocket(
                currentLimitLowInA,
                currentLimitHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDurationInSeconds);

            // Readings are forwarded still nullable, together with elapsed seconds.
            var result = GetPowerSocketResult(
                name,
                description,
                executedAt,
                status,
                apparentPowerInVoltAmpere,
                activePowerInWatt,
                currentInAmpere,
                voltageLineNeutralInVolt,
                frequencyInHertz,
                powerFactor,
                cosineOfPhaseShift,
                totalHarmonicDistortionVoltage,
                totalHarmonicDistortionCurrent,
                elapsedTimeInSeconds,
                settings);

            return MeasureResult<PowerSocketResult>.FromSingleTest(result);
        }

        /// <summary>
        /// Coalesces the six thresholds and derives the stop duration from the stop criterion type.
        /// </summary>
        private static PowerSocket GetPowerSocket(
            Maybe<double>? currentLimitLowInA,
            Maybe<double>? currentLimitHighInA,
            Maybe<double>? activePowerThresholdLowInW,
            Maybe<double>? activePowerThresholdHighInW,
            Maybe<double>? apparentPowerThresholdLowInVA,
            Maybe<double>? apparentPowerThresholdHighInVA,
            StopCriterionType stopCriterionType,
            double stopCriterionDurationInSeconds)
        {
            // Each omitted threshold becomes Nothing through the conditional form.
            currentLimitLowInA = currentLimitLowInA != null ? currentLimitLowInA : Maybe<double>.Nothing;
            currentLimitHighInA = currentLimitHighInA != null ? currentLimitHighInA : Maybe<double>.Nothing;
            activePowerThresholdLowInW = activePowerThresholdLowInW != null ? activePowerThresholdLowInW : Maybe<double>.Nothing;
            activePowerThresholdHighInW = activePowerThresholdHighInW != null ? activePowerThresholdHighInW : Maybe<double>.Nothing;
            apparentPowerThresholdLowInVA = apparentPowerThresholdLowInVA != null ? apparentPowerThresholdLowInVA : Maybe<double>.Nothing;
            apparentPowerThresholdHighInVA = apparentPowerThresholdHighInVA != null ? apparentPowerThresholdHighInVA : Maybe<double>.Nothing;
            // Timer with 60.0 gives a present one-minute duration. A double also allows fractions
            // such as 1.5 s. Any other type gives Nothing.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds)) : Maybe<TimeSpan>.Nothing;

            // Settings order: current limits, active-power thresholds, apparent-power thresholds,
            // stop type, stop duration.
            return new PowerSocket(
                currentLimitLowInA,
                currentLimitHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDuration);
        }

        /// <summary>
        /// Coalesces the nine readings and derives the elapsed time, which is always present, even
        /// at 0 seconds.
        /// </summary>
        private static PowerSocketResult GetPowerSocketResult(
            string name,
            string description,
            DateTime executedAt,
            MeasureStatus status,
            Maybe<double>? apparentPowerInVoltAmpere,
            Maybe<double>? activePowerInWatt,
            Maybe<double>? currentInAmpere,
            Maybe<double>? voltageLineNeutralInVolt,
            Maybe<double>? frequencyInHertz,
            Maybe<double>? powerFactor,
            Maybe<double>? cosineOfPhaseShift,
            Maybe<double>? totalHarmonicDistortionVoltage,
            Maybe<double>? totalHarmonicDistortionCurrent,
            int elapsedTimeInSeconds,
            PowerSocket settings)
        {
            // Equivalent to ?? Nothing for each reading.
            apparentPowerInVoltAmpere = apparentPowerInVoltAmpere != null ? apparentPowerInVoltAmpere : Maybe<double>.Nothing;
            activePowerInWatt = activePowerInWatt != null ? activePowerInWatt : Maybe<double>.Nothing;
            currentInAmpere = currentInAmpere != null ? currentInAmpere : Maybe<double>.Nothing;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt != null ? voltageLineNeutralInVolt : Maybe<double>.Nothing;
            frequencyInHertz = frequencyInHertz != null ? frequencyInHertz : Maybe<double>.Nothing;
            powerFactor = powerFactor != null ? powerFactor : Maybe<double>.Nothing;
            cosineOfPhaseShift = cosineOfPhaseShift != null ? cosineOfPhaseShift : Maybe<double>.Nothing;
            totalHarmonicDistortionCurrent = totalHarmonicDistortionCurrent != null ? totalHarmonicDistortionCurrent : Maybe<double>.Nothing;
            totalHarmonicDistortionVoltage = totalHarmonicDistortionVoltage != null ? totalHarmonicDistortionVoltage : Maybe<double>.Nothing;
            // Zero seconds gives a present TimeSpan.Zero.
            var elapsedTime = Maybe<TimeSpan>.From(TimeSpan.FromSeconds(elapsedTimeInSeconds));

            // Result order: apparent power, active power, current, line-neutral voltage,
            // frequency, power factor, cosine of phase shift, voltage THD, current THD, elapsed
            // time. The THD pair is coalesced above in the other order, which does not affect this
            // call.
            return new PowerSocketResult(
                description,
                status,
                executedAt,
                settings,
                apparentPowerInVoltAmpere,
                activePowerInWatt,
                currentInAmpere,
                voltageLineNeutralInVolt,
                frequencyInHertz,
                powerFactor,
                cosineOfPhaseShift,
                totalHarmonicDistortionVoltage,
                totalHarmonicDistortionCurrent,
                elapsedTime);
        }
        
        /// <summary>
        /// Power clamp builder: the same as the power socket builder, plus an electrical network
        /// setting defaulting to SinglePhase, which leads the settings.
        /// </summary>
        public static MeasureResult GetPowerClampMeasureResult(
            string name = "PowerClmap",
            string description = "PowerClmap desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            ElectricalNetwork electricalNetwork = ElectricalNetwork.SinglePhase,
            Maybe<double>? currentLimitLowInA = null,
            Maybe<double>? currentLimitHighInA = null,
            Maybe<double>? activePowerThresholdLowInW = null,
            Maybe<double>? activePowerThresholdHighInW = null,
            Maybe<double>? apparentPowerThresholdLowInVA = null,
            Maybe<double>? apparentPowerThresholdHighInVA = null,
            StopCriterionType stopCriterionType = StopCriterionType.Timer,
            double stopCriterionDurationInSeconds = 60.000,
            Maybe<double>? apparentPowerInVoltAmpere = null,
            Maybe<double>? activePowerInWatt = null,
            Maybe<double>? currentInAmpere = null,
            Maybe<double>? voltageLineNeutralInVolt = null,
            Maybe<double>? frequencyInHertz = null,
            Maybe<double>? powerFactor = null,
            Maybe<double>? cosineOfPhaseShift = null,
            Maybe<double>? totalHarmonicDistortionVoltage = null,
            Maybe<double>? totalHarmonicDistortionCurrent = null,
            int elapsedTimeInSeconds = 0)
        {
            // The network is passed first, followed by the same threshold and stop inputs as the
            // socket variant.
            var settings = GetPowerClamp(
                electricalNetwork,
                currentLimitLowInA,
                currentLimitHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDurationInSeconds);

            // Readings are forwarded still nullable, with elapsed seconds.
            var result = GetPowerClampResult(
                name,
                description,
                executedAt,
                status,
                apparentPowerInVoltAmpere,
                activePowerInWatt,
                currentInAmpere,
                voltageLineNeutralInVolt,
                frequencyInHertz,
                powerFactor,
                cosineOfPhaseShift,
                totalHarmonicDistortionVoltage,
                totalHarmonicDistortionCurrent,
                elapsedTimeInSeconds,
                settings);

            return MeasureResult<PowerClampResult>.FromSingleTest(result);
        }

        /// <summary>
        /// The same coalescing and stop-duration rule as GetPowerSocket, with the electrical
        /// network prepended.
        /// </summary>
        private static PowerClamp GetPowerClamp(
            ElectricalNetwork electricalNetwork,
            Maybe<double>? currentLimitLowInA,
            Maybe<double>? currentLimitHighInA,
            Maybe<double>? activePowerThresholdLowInW,
            Maybe<double>? activePowerThresholdHighInW,
            Maybe<double>? apparentPowerThresholdLowInVA,
            Maybe<double>? apparentPowerThresholdHighInVA,
            StopCriterionType stopCriterionType,
            double stopCriterionDurationInSeconds)
        {
            // Each omitted threshold becomes Nothing.
            currentLimitLowInA = currentLimitLowInA != null ? currentLimitLowInA : Maybe<double>.Nothing;
            currentLimitHighInA = currentLimitHighInA != null ? currentLimitHighInA : Maybe<double>.Nothing;
            activePowerThresholdLowInW = activePowerThresholdLowInW != null ? activePowerThresholdLowInW : Maybe<double>.Nothing;
            activePowerThresholdHighInW = activePowerThresholdHighInW != null ? activePowerThresholdHighInW : Maybe<double>.Nothing;
            apparentPowerThresholdLowInVA = apparentPowerThresholdLowInVA != null ? apparentPowerThresholdLowInVA : Maybe<double>.Nothing;
            apparentPowerThresholdHighInVA = apparentPowerThresholdHighInVA != null ? apparentPowerThresholdHighInVA : Maybe<double>.Nothing;
            // Timer gives a present duration from the seconds value, and other types give Nothing.
            var stopCriterionDuration = stopCriterionType == StopCriterionType.Timer ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(stopCriterionDurationInSeconds)) : Maybe<TimeSpan>.Nothing;

            return new PowerClamp(
                electricalNetwork,
                currentLimitLowInA,
                currentLimitHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDuration);
        }

        /// <summary>
        /// Mirrors GetPowerSocketResult for the clamp result type, with the same reading order.
        /// </summary>
        private static PowerClampResult GetPowerClampResult(
            string name,
            string description,
            DateTime executedAt,
            MeasureStatus status,
            Maybe<double>? apparentPowerInVoltAmpere,
            Maybe<double>? activePowerInWatt,
            Maybe<double>? currentInAmpere,
            Maybe<double>? voltageLineNeutralInVolt,
            Maybe<double>? frequencyInHertz,
            Maybe<double>? powerFactor,
            Maybe<double>? cosineOfPhaseShift,
            Maybe<double>? totalHarmonicDistortionVoltage,
            Maybe<double>? totalHarmonicDistortionCurrent,
            int elapsedTimeInSeconds,
            PowerClamp settings)
        {
            // Each omitted reading becomes Nothing.
            apparentPowerInVoltAmpere = apparentPowerInVoltAmpere != null ? apparentPowerInVoltAmpere : Maybe<double>.Nothing;
            activePowerInWatt = activePowerInWatt != null ? activePowerInWatt : Maybe<double>.Nothing;
            currentInAmpere = currentInAmpere != null ? currentInAmpere : Maybe<double>.Nothing;
            voltageLineNeutralInVolt = voltageLineNeutralInVolt != null ? voltageLineNeutralInVolt : Maybe<double>.Nothing;
            frequencyInHertz = frequencyInHertz != null ? frequencyInHertz : Maybe<double>.Nothing;
            powerFactor = powerFactor != null ? powerFactor : Maybe<double>.Nothing;
            cosineOfPhaseShift = cosineOfPhaseShift != null ? cosineOfPhaseShift : Maybe<double>.Nothing;
            totalHarmonicDistortionCurrent = totalHarmonicDistortionCurrent != null ? totalHarmonicDistortionCurrent : Maybe<double>.Nothing;
            totalHarmonicDistortionVoltage = totalHarmonicDistortionVoltage != null ? totalHarmonicDistortionVoltage : Maybe<double>.Nothing;
            // Elapsed seconds become a present TimeSpan, including zero.
            var elapsedTime = Maybe<TimeSpan>.From(TimeSpan.FromSeconds(elapsedTimeInSeconds));

            return new PowerClampResult(
                description,
                status,
                executedAt,
                settings,
                apparentPowerInVoltAmpere,
                activePowerInWatt,
                currentInAmpere,
                voltageLineNeutralInVolt,
                frequencyInHertz,
                powerFactor,
                cosineOfPhaseShift,
                totalHarmonicDistortionVoltage,
                totalHarmonicDistortionCurrent,
                elapsedTime);
        }

        /// <summary>
        /// Line impedance builder: settings combine a limit selection, Zi and Ik thresholds, a fuse
        /// selection and a fault voltage limit that defaults to 25 V here. The L and N lead
        /// resistances are used only when leadCompensationUsage is UserDefined.
        /// </summary>
        public static MeasureResult GetLineImpedanceMeasureResult(
            string description = "PowerClmap desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            Maybe<LineImpedanceLimitSelection>? limitSelection = null,
            Maybe<double>? ZiThresholdInOhm = null,
            Maybe<double>? IkThresholdInA = null,
            Maybe<FuseSelection>? fuseSelection = null,
            FaultVoltageLimit faultVoltageLimit = FaultVoltageLimit._25V,
            LeadCompensationUsage leadCompensationUsage = LeadCompensationUsage.Default,
            Maybe<double>? L_LeadInOhm = null,
            Maybe<double>? N_LeadInOhm = null,
            Maybe<double>? impedanceInOhm = null,
            Maybe<double>? shortCircuitCurrentInAmpere = null,
            Maybe<double>? resistanceInOhm = null,
            Maybe<double>? InductanceInHenry = null,
            Maybe<double>? initialInputVoltageInVolt = null,
            Maybe<double>? initialInputVoltageFrequenceInHertz = null)
        {
            // The five-value construction, kept for every lead-compensation usage except
            // UserDefined.
            var settings = new LineImpedance(
                limitSelection ?? Maybe<LineImpedanceLimitSelection>.Nothing,
                ZiThresholdInOhm ?? Maybe<double>.Nothing,
                IkThresholdInA ?? Maybe<double>.Nothing,
                fuseSelection ?? Maybe<FuseSelection>.Nothing,
                faultVoltageLimit);

            // Only UserDefined switches to the seven-value constructor; with Default, any
            // L_LeadInOhm and N_LeadInOhm values passed in are not used.
            if (leadCompensationUsage == LeadCompensationUsage.UserDefined)
            {
                // Replaces the settings with an instance that also carries both lead resistances,
                // each Nothing when omitted.
                settings = new LineImpedance(
                    limitSelection ?? Maybe<LineImpedanceLimitSelection>.Nothing,
                    ZiThresholdInOhm ?? Maybe<double>.Nothing,
                    IkThresholdInA ?? Maybe<double>.Nothing,
                    fuseSelection ?? Maybe<FuseSelection>.Nothing,
                    faultVoltageLimit,
                    L_LeadInOhm ?? Maybe<double>.Nothing,
                    N_LeadInOhm ?? Maybe<double>.Nothing);
            }

            // Readings order: impedance, short-circuit current, resistance, inductance, initial
            // input voltage, initial input frequency.
            var result = new LineImpedanceResult(
                description,
                status,
                executedAt,
                settings,
                impedanceInOhm ?? Maybe<double>.Nothing,
                shortCircuitCurrentInAmpere ?? Maybe<double>.Nothing,
                resistanceInOhm ?? Maybe<double>.Nothing,
                InductanceInHenry ?? Maybe<double>.Nothing,
                initialInputVoltageInVolt ?? Maybe<double>.Nothing,
                initialInputVoltageFrequenceInHertz ?? Maybe<double>.Nothing);

            // Wraps through the single-test factory like the other kinds.
            return MeasureResult<LineImpedanceResult>.FromSingleTest(result);
        }

        /// <summary>
        /// Loop impedance builder: like line impedance, but with a test current first (NoTrip by
        /// default), a Zs threshold, a third PE lead resistance and a trailing fault voltage
        /// reading.
        /// </summary>
        public static MeasureResult GetLoopImpedanceMeasureResult(
            string description = "PowerClmap desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            TestCurrent testCurrent = TestCurrent.NoTrip,
            Maybe<LoopImpedanceLimitSelection>? limitSelection = null,
            Maybe<double>? ZsThresholdInOhm = null,
            Maybe<double>? IkThresholdInA = null,
            Maybe<FuseSelection>? fuseSelection = null,
            FaultVoltageLimit faultVoltageLimit = FaultVoltageLimit._25V,
            LeadCompensationUsage leadCompensationUsage = LeadCompensationUsage.Default,
            Maybe<double>? L_LeadInOhm = null,
            Maybe<double>? N_LeadInOhm = null,
            Maybe<double>? PE_LeadInOhm = null,
            Maybe<double>? impedanceInOhm = null,
            Maybe<double>? shortCircuitCurrentInAmpere = null,
            Maybe<double>? resistanceInOhm = null,
            Maybe<double>? InductanceInHenry = null,
            Maybe<double>? initialInputVoltageInVolt = null,
            Maybe<double>? initialInputVoltageFrequenceInHertz = null,
            Maybe<double>? faultVoltageInVolt = null)
        {
            // The six-value construction, kept unless lead compensation is UserDefined.
            var settings = new LoopImpedance(
                testCurrent,
                limitSelection ?? Maybe<LoopImpedanceLimitSelection>.Nothing,
                ZsThresholdInOhm ?? Maybe<double>.Nothing,
                IkThresholdInA ?? Maybe<double>.Nothing,
                fuseSelection ?? Maybe<FuseSelection>.Nothing,
                faultVoltageLimit);

            // Only UserDefined includes the lead resistances.
            if (leadCompensationUsage == LeadCompensationUsage.UserDefined)
            {
                // Adds the L, N and PE lead resistances, each Nothing when omitted.
                settings = new LoopImpedance(
                    testCurrent,
                    limitSelection ?? Maybe<LoopImpedanceLimitSelection>.Nothing,
                    ZsThresholdInOhm ?? Maybe<double>.Nothing,
                    IkThresholdInA ?? Maybe<double>.Nothing,
                    fuseSelection ?? Maybe<FuseSelection>.Nothing,
                    faultVoltageLimit,
                    L_LeadInOhm ?? Maybe<double>.Nothing,
                    N_LeadInOhm ?? Maybe<double>.Nothing,
                    PE_LeadInOhm ?? Maybe<double>.Nothing);
            }

            // Readings are the same as for line impedance, plus the fault voltage at the end.
            var result = new LoopImpedanceResult(
                description,
                status,
                executedAt,
                settings,
                impedanceInOhm ?? Maybe<double>.Nothing,
                shortCircuitCurrentInAmpere ?? Maybe<double>.Nothing,
                resistanceInOhm ?? Maybe<double>.Nothing,
                InductanceInHenry ?? Maybe<double>.Nothing,
                initialInputVoltageInVolt ?? Maybe<double>.Nothing,
                initialInputVoltageFrequenceInHertz ?? Maybe<double>.Nothing,
                faultVoltageInVolt ?? Maybe<double>.Nothing);

            return MeasureResult<LoopImpedanceResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Phase rotation builder: there is no settings object. The rotation text, three
        /// phase-to-phase voltages and the frequency go straight into the result.
        /// </summary>
        public static MeasureResult GetPhaseRotationResult(
            string name = "PowerClmap",
            string description = "PowerClmap desc",
            DateTime executedAt = default,
            MeasureStatus status = MeasureStatus.Success,
            Maybe<string>? PhaseRotation = null,
            Maybe<double>? U12InVolt = null,
            Maybe<double>? U23InVolt = null,
            Maybe<double>? U31InVolt = null,
            Maybe<double>? FrequencyInHertz = null)
        {
            // Each omitted value becomes Nothing; the rotation is a Maybe<string>.
            PhaseRotation = PhaseRotation != null ? PhaseRotation : Maybe<string>.Nothing;
            U12InVolt = U12InVolt != null ? U12InVolt : Maybe<double>.Nothing;
            U23InVolt = U23InVolt != null ? U23InVolt : Maybe<double>.Nothing;
            U31InVolt = U31InVolt != null ? U31InVolt : Maybe<double>.Nothing;
            FrequencyInHertz = FrequencyInHertz != null ? FrequencyInHertz : Maybe<double>.Nothing;

            // The rotation follows executedAt directly, where other result types take their
            // settings.
            var result = new PhaseRotationResult(
                description,
                status,
                executedAt,
                PhaseRotation,
                U12InVolt,
                U23InVolt,
                U31InVolt,
                FrequencyInHertz);

            return MeasureResult<PhaseRotationResult>.FromSingleTest(result);
        }
        
        /// <summary>
        /// Visual inspection with a generated, uniform three-level tree in which every leaf gets
        /// the given status. Name, description and evaluation time come from the caller; nothing is
        /// read from the clock.
        /// </summary>
        public static MeasureResult GetVisualInspectionResult(
            string name,
            string description,
            DateTime evaluatedAt,
            MeasureStatus status = MeasureStatus.Success,
            int firstLevelCount = 3,
            int secondLevelCount = 2,
            int thirdLevelCount = 2)
        {
            // Builds the nested lists before the result object that holds them.
            var instructionsResults = GenerateInstructionResults(status, firstLevelCount, secondLevelCount, thirdLevelCount);

            var result = new VisualInspectionResult(name, description, evaluatedAt, instructionsResults);

            // Uses the visual-inspection factory rather than the single-test one.
            return MeasureResult<VisualInspectionResult>.FromVisualInspection(result);
        }

        /// <summary>
        /// Example with the defaults 3, 2 and 2: three first-level entries, each with two
        /// second-level entries, each with two third-level entries, giving 12 leaves. Labels are
        /// 1-based and restart under each parent, so "Third Level 1" appears six times. A zero or
        /// negative count skips its loop and leaves an empty child list at that level.
        /// </summary>
        private static IEnumerable<FirstLevelInstructionResult> GenerateInstructionResults(MeasureStatus status, int firstLevelCount, int secondLevelCount, int thirdLevelCount)
        {
            // Filled eagerly and returned as IEnumerable, so repeated enumeration sees the same
            // objects.
            var instructionsResults = new List<FirstLevelInstructionResult>();

            // i + 1 in the label makes numbering start at 1.
            for (int i = 0; i < firstLevelCount; i++)
            {
                // A fresh list per first-level entry keeps branches from sharing child lists.
                var secondLevelResults = new List<SecondLevelInstructionResult>();

                // Runs secondLevelCount times under each first-level entry.
                for (int j = 0; j < secondLevelCount; j++)
                {
                    // A fresh leaf list per second-level entry.
                    var thirdLevelResults = new List<ThirdLevelInstructionResult>();

                    // Runs thirdLevelCount times under each second-level entry.
                    for (int k = 0; k < thirdLevelCount; k++)
                    {
                        // Only the third-level entries receive a status; the upper levels are
                        // constructed from their child lists alone.
                        thirdLevelResults.Add(new ThirdLevelInstructionResult($"Third Level {k+1}", status));
                    }

                    // The second-level entry takes the finished leaf list.
                    secondLevelResults.Add(new SecondLevelInstructionResult($"Second Level {j+1}", thirdLevelResults));
                }

                // The first-level entry takes the finished second-level list.
                instructionsResults.Add(new FirstLevelInstructionResult($"First Level {i+1}", secondLevelResults));
            }

            return instructionsResults;
        }
        
        /// <summary>
        /// Visual inspection with a fixed, hand-written tree, named "ABC" and evaluated 153 minutes
        /// before the current local time.
        /// </summary>
        public static MeasureResult GetVisualInspectionResult(MeasureStatus status = MeasureStatus.Success)
        {
            // The status reaches only one leaf of the fixed tree.
            var instructionsResults = GetInstructionsResults(status);

            // DateTime.Now is read on each call, so two calls give different evaluation times.
            var result = new VisualInspectionResult("ABC", "Description", DateTime.Now.AddMinutes(-153), instructionsResults);

            return MeasureResult<VisualInspectionResult>.FromVisualInspection(result);
        }
        
        /// <summary>
        /// Six first-level entries: one nested two levels deep, four alike "Instruction 2" entries
        /// each holding one second-level entry constructed from Success, and one entry constructed
        /// from Success without children. The status argument reaches only the first leaf under the
        /// first "Sub Instruction 1"; every other status is Success. Entries with equal labels
        /// remain separate entries.
        /// </summary>
        private static IEnumerable<FirstLevelInstructionResult> GetInstructionsResults(MeasureStatus status) =>
        [
            new FirstLevelInstructionResult("Instruction 1", new List<SecondLevelInstructionResult>
            {
                new SecondLevelInstructionResult("Sub Instruction 1", new List<ThirdLevelInstructionResult>
                {
                    new ThirdLevelInstructionResult("Sub sub instruction", status),
                    new ThirdLevelInstructionResult("Sub sub instruction", MeasureStatus.Success)
                }),
                new SecondLevelInstructionResult("Sub Instruction 2", new []
                {
                    new ThirdLevelInstructionResult("Sub sub instruction", MeasureStatus.Success)
                })
            }),
            new FirstLevelInstructionResult("Instruction 2", new []
                {
                    new SecondLevelInstructionResult("Sub Instruction 1", MeasureStatus.Success)
                }),
            new FirstLevelInstructionResult("Instruction 2", new []
            {
                new SecondLevelInstructionResult("Sub Instruction 1", MeasureStatus.Success)
            }),
            new FirstLevelInstructionResult("Instruction 2", new []
            {
                new SecondLevelInstructionResult("Sub Instruction 1", MeasureStatus.Success)
            }),
            new FirstLevelInstructionResult("Instruction 2", new []
            {
                new SecondLevelInstructionResult("Sub Instruction 1", MeasureStatus.Success)
            }),
            new FirstLevelInstructionResult("Instruction 2", MeasureStatus.Success)

        ];
        
        /// <summary>
        /// Second fixed tree, named "DEF" and evaluated 120 minutes before the current local time.
        /// </summary>
        public static MeasureResult GetVisualInspectionResult1(MeasureStatus status = MeasureStatus.Success)
        {
            // Builds the tree before the result object that holds it.
            var instructionsResults = GetInstructionsResults1(status);

            // DateTime.Now is read on each call.
            var result = new VisualInspectionResult("DEF", "Second Test Description", DateTime.Now.AddMinutes(-120), instructionsResults);

            return MeasureResult<VisualInspectionResult>.FromVisualInspection(result);
        }
        
        /// <summary>
        /// Four first-level entries covering the nesting shapes: two flat entries (Success,
        /// Failed), one with two flat second-level entries (Success, NotApplicable), and one with a
        /// second-level entry holding two leaves (Success, Failed) next to a flat second-level
        /// entry (Success).
        /// </summary>
        private static IEnumerable<FirstLevelInstructionResult> GetInstructionsResults1(MeasureStatus status) =>
        [
            new FirstLevelInstructionResult("Flat Instruction 1", MeasureStatus.Success),
            new FirstLevelInstructionResult("Flat Instruction 2", MeasureStatus.Failed),
            new FirstLevelInstructionResult("First level with second-level only", new List<SecondLevelInstructionResult>
            {
                new SecondLevelInstructionResult("Second level A", MeasureStatus.Success),
                new SecondLevelInstructionResult("Second level B", MeasureStatus.NotApplicable)
            }),
            new FirstLevelInstructionResult("First level with full nesting", new List<SecondLevelInstructionResult>
            {
                new SecondLevelInstructionResult("Second level with third-level 1", new List<ThirdLevelInstructionResult>
                {
                    new ThirdLevelInstructionResult("Third level A", MeasureStatus.Success),
                    new ThirdLevelInstructionResult("Third level B", MeasureStatus.Failed)
                }),
                new SecondLevelInstructionResult("Second level simple", MeasureStatus.Success)
            })
        ];
        
        /// <summary>
        /// Third fixed tree, named "GHI" and evaluated 60 minutes before the current local time.
        /// </summary>
        public static MeasureResult GetVisualInspectionResult2(MeasureStatus status = MeasureStatus.Success)
        {
            // Builds the tree before the result object.
            var instructionsResults = GetInstructionsResults2(status);
            
            // DateTime.Now is read on each call.
            var result = new VisualInspectionResult("GHI", "Third Test Description", DateTime.Now.AddMinutes(-60), instructionsResults);

            return MeasureResult<VisualInspectionResult>.FromVisualInspection(result);
        }
        
        /// <summary>
        /// The status appears twice: in the deepest leaf of the first entry and in the flat last
        /// entry. The mixed entry has fixed statuses: Success, then Failed and Success in its
        /// leaves, then NotPerformed.
        /// </summary>
        private static IEnumerable<FirstLevelInstructionResult> GetInstructionsResults2(MeasureStatus status) =>
        [
            new FirstLevelInstructionResult("Single nested Instruction", new List<SecondLevelInstructionResult>
            {
                new SecondLevelInstructionResult("Nested Second level", new List<ThirdLevelInstructionResult>
                {
                    new ThirdLevelInstructionResult("Deep Third level", status)
                })
            }),
            new FirstLevelInstructionResult("Mixed nesting Instruction", new List<SecondLevelInstructionResult>
            {
                new SecondLevelInstructionResult("Second level one", MeasureStatus.Success),
                new SecondLevelInstructionResult("Second level two", new List<ThirdLevelInstructionResult>
                {
                    new ThirdLevelInstructionResult("Third level one", MeasureStatus.Failed),
                    new ThirdLevelInstructionResult("Third level two", MeasureStatus.Success)
                }),
                new SecondLevelInstructionResult("Second level three", MeasureStatus.NotPerformed)
            }),
            new FirstLevelInstructionResult("Another Flat Instruction", status)
        ];

        /// <summary>
        /// Automatic script named "ABC" holding six nested MeasureResults, timestamped 153 minutes
        /// before the current local time and wrapped through the automatic-script factory.
        /// </summary>
        public static MeasureResult GetAutomaticScriptResult()
        {
            // The nested results are built before the script result that holds them.
            var instructionsResults = GetAutomaticScriptDetailResults();

            // The nested list becomes the script's content.
            var result = new AutomaticScriptResult("ABC", "Description", DateTime.Now.AddMinutes(-153), instructionsResults);

            // Uses the automatic-script factory rather than the single-test or visual-inspection
            // one.
            return MeasureResult<AutomaticScriptResult>.FromAutomaticScript(result);
        }

        /// <summary>
        /// Fixed order: three external continuity results (NotPerformed, Performed, Failed), two
        /// continuity socket results (Aborted, Success) and one visual inspection with Success. The
        /// entries are ordinary MeasureResult values, so one script can hold single tests and
        /// visual inspections side by side.
        /// </summary>
        private static IEnumerable<MeasureResult> GetAutomaticScriptDetailResults()
        {
							// Every entry is built eagerly when the array is created, on each
							// call.
							return new []
			{
                    GetContinuityExternalMeasureResult(status: MeasureStatus.NotPerformed, stopCriterionType: StopCriterionType.Timer, wireType: WireType.TwoWires),
                    GetContinuityExternalMeasureResult(status: MeasureStatus.Performed, stopCriterionType: StopCriterionType.Timer, wireType: WireType.TwoWires),
                    GetContinuityExternalMeasureResult(status: MeasureStatus.Failed, stopCriterionType: StopCriterionType.Timer, wireType: WireType.TwoWires),
                    GetContinuitySocketMeasureResult(status: MeasureStatus.Aborted),
                    GetContinuitySocketMeasureResult(status: MeasureStatus.Success),
                    GetVisualInspectionResult()
			};
        }	
}
