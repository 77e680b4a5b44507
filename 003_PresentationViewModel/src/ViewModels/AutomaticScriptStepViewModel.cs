/*
 * Wraps one automatic script step for display, exposing its localized name, execution count text,
 * notes and type as bindable read-only properties. The display name depends on the step type.
 * Visual inspection steps take the name of their VisualInspection, single-test steps map their
 * SingleTestType to a localized resource string, and image and message steps use fixed resources.
 * UpdateWith swaps the wrapped step and raises change notifications so that bound views re-read
 * the derived values. ToModel hands back the same wrapped step instance.
 */
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;
using Domain.Models.VisualInspections;
using Presentation.ViewModel.ViewModels;
using System;

namespace Presentation.ViewModel.ViewModels
{
    public class AutomaticScriptStepViewModel : ViewModel, IModelMapper<AutomaticScriptStep>
    {
        public AutomaticScriptStepViewModel(AutomaticScriptStep automaticScriptStep)
        {
            // Every derived property dereferences Step, so a null step is rejected here rather
            // than failing later on the first binding read.
            Step = automaticScriptStep ?? throw new ArgumentNullException(nameof(automaticScriptStep));
        }

        public AutomaticScriptStep Step { get; private set; }

        public string Name => GetStepName(Step);

        /// <summary>
        /// Only counts of 2 or more give true; a count of 1, 0 or below gives false.
        /// </summary>
        public bool HasMultipleExecutions => Step.ExecutionCount > 1;

        public string ExecutionCount => Step.ExecutionCount.ToString();

        public string Notes => Step.Notes;

        /// <summary>
        /// The resource text is lowercased with the current culture and appended after the number,
        /// so a count of 3 yields "3 " followed by that lowercased text.
        /// </summary>
        public string ExecutionCountText => $"{Step.ExecutionCount} {Languages.Resources.Executions.ToLower()}";

        public StepType StepType => Step.Type;

        public string RepeatIcon => "pack://application:,,,/Themes/Icons/arrowsrotate_darkgreen.svg";

        public AutomaticScriptStep ToModel()
        {
            return Step;
        }

        public void UpdateWith(AutomaticScriptStep automaticScriptStep)
        {
            Step = automaticScriptStep;
            // The derived properties are computed on each read and have no backing fields. Raising
            // the notifications is therefore the only way bound views pick up values from the new
            // step.
            UpdateProperties();
        }

        private void UpdateProperties()
        {
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(HasMultipleExecutions));
            OnPropertyChanged(nameof(ExecutionCount));
            OnPropertyChanged(nameof(ExecutionCountText));
        }

        private string GetStepName(AutomaticScriptStep step)
        {
            // Any type not listed throws ArgumentOutOfRangeException, so reading Name can throw. A
            // SingleTest step whose SingleTestType is null does not match the SingleTest arm and
            // also reaches the default arm. The discharge types map to the DischargeTime
            // resources, not to resources with matching names.
            return step.Type switch
            {
                StepType.VisualInspection => GetVisualInspectionStepName(step),
                StepType.SingleTest when step.SingleTestType.HasValue => step.SingleTestType.Value switch
                {
                    SingleTestType.ContinuityExternal => Languages.Resources.ContinuityExternal,
                    SingleTestType.ContinuitySocket => Languages.Resources.ContinuitySocket,
                    SingleTestType.InsulationExternal => Languages.Resources.InsulationExternal,
                    SingleTestType.InsulationSocket => Languages.Resources.InsulationSocket,
                    SingleTestType.DielectricSingleVoltage => Languages.Resources.DielectricSingleVoltage,
                    SingleTestType.DielectricRamp => Languages.Resources.DielectricRamp,
                    SingleTestType.RCDNoTrip => Languages.Resources.RCDNoTrip,
                    SingleTestType.RCDPulse => Languages.Resources.RCDPulse,
                    SingleTestType.RCDRamp => Languages.Resources.RCDRamp,
                    SingleTestType.LoopImpedance => Languages.Resources.LoopImpedance,
                    SingleTestType.LineImpedance => Languages.Resources.LineImpedance,
                    SingleTestType.PowerSocket => Languages.Resources.PowerSocket,
                    SingleTestType.PowerClamp => Languages.Resources.PowerClamp,
                    SingleTestType.PowerAndLeakage => Languages.Resources.PowerAndLeakage,
                    SingleTestType.LeakageDirectSocket => Languages.Resources.LeakageDirectSocket,
                    SingleTestType.LeakageDirectClamp => Languages.Resources.LeakageDirectClamp,
                    SingleTestType.LeakageDifferentialSocket => Languages.Resources.LeakageDifferentialSocket,
                    SingleTestType.LeakageDifferentialClamp => Languages.Resources.LeakageDifferentialClamp,
                    SingleTestType.LeakageSubstitution => Languages.Resources.LeakageSubstitution,
                    SingleTestType.TouchLeakageSocket => Languages.Resources.TouchLeakageSocket,
                    SingleTestType.TouchLeakageTripod => Languages.Resources.TouchLeakageTripod,
                    SingleTestType.DischargeSocket => Languages.Resources.DischargeTimeSocket,
                    SingleTestType.DischargeTripod => Languages.Resources.DischargeTimeTripod,
                    SingleTestType.PhaseRotation => Languages.Resources.PhaseRotation,
                    _ => throw new ArgumentOutOfRangeException(nameof(step.SingleTestType), "Unknown SingleTestType"),
                },
                StepType.Image => Languages.Resources.Image,
                StepType.Message => Languages.Resources.Message,
                _ => throw new ArgumentOutOfRangeException(nameof(step.Type), "Unknown StepType"),
            };
        }

        private string GetVisualInspectionStepName(AutomaticScriptStep step)
        {
            // The visual inspection's own stored name is shown as is, not a localized resource
            // string.
            return step.GetStep<VisualInspection>().Name;
        }
    }
}
