/*
 * Turns a MeasureResult into display values: a localized name and type, a humanized execution
 * time, a status icon, a type icon and a visibility flag. The internal static helper class builds
 * icon paths as pack URIs under the application's Themes/Icons folder and caches them in static
 * fields, and the view model reads its two icons through it. All display values are computed once
 * in the constructor and have private setters without change notification, so IsVisible is the
 * only value that can change and be observed afterward. A measure type, single-test type or status
 * outside the handled cases makes construction throw.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.SingleTests;
using System;

namespace Presentation.ViewModel.ViewModels
{
    internal static class MeasureResultExtesions
    {
        public const string IconsFolder = "pack://application:,,,/Themes/Icons/";
        /// <summary>
        /// Static initializers run once, when the class is first used. IconsFolder is a constant,
        /// so it is already set when they call GetIcon.
        /// </summary>
        private static readonly string singleTestIcon = GetIcon("flask_grey.svg");
        private static readonly string visualInspectionIcon = GetIcon("eye_grey.svg");
        private static readonly string automaticScriptIcon = GetIcon("paragraph_grey.svg");

        private static readonly string failedIcon = GetIcon("xmark_DE3B40.svg");
        private static readonly string abortedIcon = GetIcon("circle_minus_DE3B40.svg");
        private static readonly string notApplicableIcon = GetIcon("ban_E3B600.svg");
        private static readonly string notPerformedIcon = GetIcon("alertquestion_9095A1.svg");
        private static readonly string performedIcon = GetIcon("circle_117933.svg");
        private static readonly string successIcon = GetIcon("check_117933.svg");

        /// <summary>
        /// Extension on MeasureStatus. An unhandled value throws ArgumentOutOfRangeException with
        /// the offending status attached.
        /// </summary>
        public static string GetStatusIcon(this MeasureStatus measureStatus)
        {
            // The default NotApplicable status has the not-applicable icon, not an empty-box icon.
            return measureStatus switch
            {
                MeasureStatus.NotApplicable => notApplicableIcon,
                MeasureStatus.NotPerformed => notPerformedIcon,
                MeasureStatus.Aborted => abortedIcon,
                MeasureStatus.Failed => failedIcon,
                MeasureStatus.Performed => performedIcon,
                MeasureStatus.Success => successIcon,
                _ => throw new ArgumentOutOfRangeException(nameof(measureStatus), measureStatus, "Status not supported.")
            };
        }

        /// <summary>
        /// This is not an extension method, so it is called with the type as an argument. Unhandled
        /// types throw NotSupportedException.
        /// </summary>
        public static string GetMeasureIcon(MeasureType measureType) => measureType switch
        {
            MeasureType.SingleTest => singleTestIcon,
            MeasureType.VisualInspection => visualInspectionIcon,
            MeasureType.AutomaticScript => automaticScriptIcon,
            _ => throw new NotSupportedException()
        };

        public static string GetIcon(string iconName)
        {
            return IconsFolder + iconName;
        }
    }

    public class MeasureResultViewModel : ViewModel
    {
        private readonly IDateTimeHumanizer dateTimeHumanizer;
        private bool isVisible;

        public MeasureResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        {
            this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
            InitializeProperties(measureResult, dateTimeHumanizer);
        }

        /// <summary>
        /// MeasureResult must be assigned first, because GetName, GetMeasureType, GetStatusIcon and
        /// GetMeasureIcon all read the property rather than the parameter.
        /// </summary>
        private void InitializeProperties(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        {
            MeasureResult = measureResult;
            Name = GetName();
            Description = measureResult.Description;
            Type = GetMeasureType();
            HumanizedExecutedAt = dateTimeHumanizer.Humanize(measureResult.ExecutedAt);
            StatusIcon = GetStatusIcon();
            MeasureIcon = GetMeasureIcon();
            // isVisible starts false, so this assignment goes through the setter and raises
            // IsVisible once during construction.
            IsVisible = true;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string HumanizedExecutedAt { get; private set; }
        public string Type { get; private set; }
        public string StatusIcon { get; private set; }
        public string MeasureIcon { get; private set; }
        public MeasureResult MeasureResult { get; private set; }
        /// <summary>
        /// This is the only property that notifies on change, which lets the view show or hide the
        /// row after construction. Setting the current value does nothing.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }
        private string SingleTestIcon => GetIcon("flask_grey.svg");
        private string VisualInspectionIcon => GetIcon("eye_grey.svg");
        private string AutomaticScriptIcon => GetIcon("paragraph_grey.svg");
        private string NoneIcon => GetIcon("empty_box_DEE1E6.svg");
        private string NotApplicableIcon => GetIcon("ban_E3B600.svg");
        private string NotPerformedIcon => GetIcon("alertquestion_9095A1.svg");
        private string AbortedIcon => GetIcon("circle_minus_DE3B40.svg");
        private string FailedIcon => GetIcon("xmark_DE3B40.svg");
        private string PerformedIcon => GetIcon("circle_117933.svg");
        private string SuccessIcon => GetIcon("check_117933.svg");

        /// <summary>
        /// Single tests get a localized name chosen by SingleTestType, while visual inspections and
        /// automatic scripts use the name stored on the result.
        /// </summary>
        private string GetName() {
            return MeasureResult.Type switch
            {
                MeasureType.SingleTest => GetNameBySingleTest(),
                MeasureType.VisualInspection => MeasureResult.Name,
                MeasureType.AutomaticScript => MeasureResult.Name,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Each supported single-test type maps to its own localized resource string. Any other
        /// value throws NotSupportedException, which aborts the view model's construction.
        /// </summary>
        private string GetNameBySingleTest() {
            return MeasureResult.SingleTestType switch
            {
                SingleTestType.ContinuityExternal => Languages.Resources.ContinuityExternal,
                SingleTestType.ContinuitySocket => Languages.Resources.ContinuitySocket,
                SingleTestType.InsulationExternal => Languages.Resources.InsulationExternal,
                SingleTestType.InsulationSocket => Languages.Resources.InsulationSocket,
                SingleTestType.DielectricSingleVoltage => Languages.Resources.DielectricSingleVoltage,
                SingleTestType.DielectricRamp => Languages.Resources.DielectricRamp,
                SingleTestType.RCDNoTrip => Languages.Resources.RCDNoTrip,
                SingleTestType.RCDRamp => Languages.Resources.RCDRamp,
                SingleTestType.RCDPulse => Languages.Resources.RCDPulse,
                SingleTestType.DischargeSocket => Languages.Resources.DischargeTimeSocket,
                SingleTestType.DischargeTripod => Languages.Resources.DischargeTimeTripod,
                SingleTestType.TouchLeakageSocket => Languages.Resources.TouchLeakageSocket,
                SingleTestType.TouchLeakageTripod => Languages.Resources.TouchLeakageTripod,
                SingleTestType.LeakageDirectSocket => Languages.Resources.LeakageDirectSocket,
                SingleTestType.LeakageDirectClamp => Languages.Resources.LeakageDirectClamp,
                SingleTestType.LeakageDifferentialSocket => Languages.Resources.LeakageDifferentialSocket,
                SingleTestType.LeakageDifferentialClamp => Languages.Resources.LeakageDifferentialClamp,
                SingleTestType.LeakageSubstitution => Languages.Resources.LeakageSubstitution,
                SingleTestType.PowerAndLeakage => Languages.Resources.PowerAndLeakage,
                SingleTestType.PowerClamp => Languages.Resources.PowerClamp,
                SingleTestType.PowerSocket => Languages.Resources.PowerSocket,
                SingleTestType.PhaseRotation => Languages.Resources.PhaseRotation,
                SingleTestType.LoopImpedance => Languages.Resources.LoopImpedance,
                SingleTestType.LineImpedance => Languages.Resources.LineImpedance,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Gives the localized label for the measure category, which is separate from the
        /// per-measure name.
        /// </summary>
        private string GetMeasureType() {
            return MeasureResult.Type switch
            {
                MeasureType.SingleTest => Languages.Resources.SingleTest,
                MeasureType.VisualInspection => Languages.Resources.VisualInspection,
                MeasureType.AutomaticScript => Languages.Resources.AutomaticScript,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Both icon getters delegate to the static helper, so every instance returns the same
        /// cached path strings.
        /// </summary>
        private string GetMeasureIcon() {
            return MeasureResultExtesions.GetMeasureIcon(MeasureResult.Type);
        }

        private string GetStatusIcon() {
            return MeasureResult.Status.GetStatusIcon();
        }
    }
}
