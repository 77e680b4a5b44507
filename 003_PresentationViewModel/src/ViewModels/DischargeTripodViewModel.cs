/*
 * Edits a DischargeTripod single-test model, which carries only a discharge voltage and a maximum
 * discharge time. ResetProperties copies the model's voltage into three flags, and its maximum
 * time and allowed range into text and TimeSpan fields. ToModel validates the time text against
 * that range and then builds a new DischargeTripod. A bad field raises
 * InvalidSingleTestTypeInputException tagged DischargeTripod. UpdateWith swaps the held model and
 * reloads, so the model is the sole source of defaults and limits.
 */
using System;
using System.Collections.Generic;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Each settable property raises a change notification only when the new value differs from the
    /// stored one.
    /// </summary>
    public class DischargeTripodViewModel : SingleTestViewModel<DischargeTripod>
    {
        /// <summary>
        /// Source of defaults and ranges. It is not changed here, since ToModel creates a new
        /// instance.
        /// </summary>
        private DischargeTripod dischargeTripod;
        /// <summary>
        /// Independent flags; if several are true, GetDischargeVoltage picks the first of 34 V, 60
        /// V, 120 V.
        /// </summary>
        private bool _is34VSelected;
        private bool _is60VSelected;
        private bool _is120VSelected;
        /// <summary>
        /// Text in seconds, stored as typed and parsed only after validation.
        /// </summary>
        private string _maximumDischargeTime;
        private string _maximumDischargeTimeThresholdsText;
        /// <summary>
        /// Limits copied from the model, used both by validation and by the thresholds text.
        /// </summary>
        private TimeSpan _maximumDischargeTimeMin;
        private TimeSpan _maximumDischargeTimeMax;

        /// <summary>
        /// A null model is rejected because ResetProperties reads it at once.
        /// </summary>
        public DischargeTripodViewModel(string title, string iconFileName, DischargeTripod dischargeTripod) : base(title, iconFileName, "")
        {
            this.dischargeTripod = dischargeTripod ?? throw new ArgumentNullException(nameof(dischargeTripod));
            ResetProperties();
        }

        public string DischargeVoltageLimitText => Resources.DischargeVoltageLimit;
        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string MaximumDischargeTimeText => Resources.MaximumDischargeTime;
        public string DurationSymbolUpperCaseText => Resources.DurationSymbolUpperCase;
        public string U34VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._34V);
        public string U60VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._60V);
        public string U120VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._120V);
        public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
        public string SecondsText => Resources.Seconds;

        /// <summary>
        /// Filled from TimeFormatProvider on each reset.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }

        public bool Is34VSelected
        {
            get => _is34VSelected;
            set
            {
                if (_is34VSelected != value)
                {
                    _is34VSelected = value;
                    OnPropertyChanged(nameof(Is34VSelected));
                }
            }
        }

        public bool Is60VSelected
        {
            get => _is60VSelected;
            set
            {
                if (_is60VSelected != value)
                {
                    _is60VSelected = value;
                    OnPropertyChanged(nameof(Is60VSelected));
                }
            }
        }

        public bool Is120VSelected
        {
            get => _is120VSelected;
            set
            {
                if (_is120VSelected != value)
                {
                    _is120VSelected = value;
                    OnPropertyChanged(nameof(Is120VSelected));
                }
            }
        }

        public string MaximumDischargeTime
        {
            get => _maximumDischargeTime;
            set
            {
                if (_maximumDischargeTime != value)
                {
                    _maximumDischargeTime = value;
                    OnPropertyChanged(nameof(MaximumDischargeTime));
                }
            }
        }

        public string MaximumDischargeTimeThresholdsText
        {
            get => _maximumDischargeTimeThresholdsText;
            set
            {
                if (_maximumDischargeTimeThresholdsText != value)
                {
                    _maximumDischargeTimeThresholdsText = value;
                    OnPropertyChanged(nameof(MaximumDischargeTimeThresholdsText));
                }
            }
        }

        public TimeSpan MaximumDischargeTimeMin
        {
            get => _maximumDischargeTimeMin;
            set
            {
                if (_maximumDischargeTimeMin != value)
                {
                    _maximumDischargeTimeMin = value;
                    OnPropertyChanged(nameof(MaximumDischargeTimeMin));
                }
            }
        }

        public TimeSpan MaximumDischargeTimeMax
        {
            get => _maximumDischargeTimeMax;
            set
            {
                if (_maximumDischargeTimeMax != value)
                {
                    _maximumDischargeTimeMax = value;
                    OnPropertyChanged(nameof(MaximumDischargeTimeMax));
                }
            }
        }

        /// <summary>
        /// Validation runs first because GetMaximumDischargeTime parses the text unchecked. A
        /// missing voltage flag is detected only while the model is being built.
        /// </summary>
        public override DischargeTripod ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateMaximumDischargeTime();
        }

        private void ValidateMaximumDischargeTime()
        {
            if (MaximumDischargeTimeIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest,
                    Resources.MaximumDischargeTime, Resources.DischargeTimeTripod), SingleTestType.DischargeTripod);
            }
        }

        private bool MaximumDischargeTimeIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(MaximumDischargeTime))
            {
                return true;
            }

            if (FieldValidator.InputIsNotAPositiveDouble(MaximumDischargeTime))
            {
                return true;
            }

            return FieldValidator.TimeSpanIsOutOfRange(
                TimeSpan.FromSeconds(MaximumDischargeTime.ToDouble()),
                MaximumDischargeTimeMin,
                MaximumDischargeTimeMax);
        }

        private DischargeTripod GetModelFromProperties()
        {
            return new DischargeTripod(
                GetDischargeVoltage(),
                GetMaximumDischargeTime());
        }

        /// <summary>
        /// If no flag is set, it throws the same field error used by validation, naming the voltage
        /// limit field.
        /// </summary>
        private DischargeVoltage GetDischargeVoltage()
        {
            if (Is34VSelected)
            {
                return DischargeVoltage._34V;
            }

            if (Is60VSelected)
            {
                return DischargeVoltage._60V;
            }

            if (Is120VSelected)
            {
                return DischargeVoltage._120V;
            }

            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest,
                Resources.DischargeVoltageLimit, Resources.DischargeTimeTripod),
                SingleTestType.DischargeTripod);
        }

        /// <summary>
        /// Relies on Validate having passed, since the raw text is parsed directly.
        /// </summary>
        private TimeSpan GetMaximumDischargeTime()
        {
            return TimeSpan.FromSeconds(MaximumDischargeTime.ToDouble());
        }

        /// <summary>
        /// Recomputes each flag from the model, so a 120 V model gives false, false, true. It also
        /// overwrites any edited time text.
        /// </summary>
        public override void ResetProperties()
        {
            Is34VSelected = dischargeTripod.DischargeVoltage == DischargeVoltage._34V;
            Is60VSelected = dischargeTripod.DischargeVoltage == DischargeVoltage._60V;
            Is120VSelected = dischargeTripod.DischargeVoltage == DischargeVoltage._120V;

            FillMaximumDischargeTimeFromTimeSpan();
            TimeUnits = TimeFormatProvider.GetTimeUnits();
        }

        private void FillMaximumDischargeTimeFromTimeSpan()
        {
            // Total seconds, including fractions, become the text that
            // MaximumDischargeTimeIsInvalid later parses back as seconds.
            MaximumDischargeTime = dischargeTripod.MaximumDischargeTime.TotalSeconds.ToNonScientificString();
            MaximumDischargeTimeMin = dischargeTripod.MaximumDischargeTimeMin;
            MaximumDischargeTimeMax = dischargeTripod.MaximumDischargeTimeMax;

            // Assigned after min and max because it reads those properties.
            MaximumDischargeTimeThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(
                MaximumDischargeTimeMin, MaximumDischargeTimeMax);
        }

        /// <summary>
        /// Replaces the held model and reloads all fields from it, so its limits govern later
        /// validation and any unsaved edits are lost.
        /// </summary>
        public override void UpdateWith(DischargeTripod dischargeTripod)
        {
            this.dischargeTripod = dischargeTripod;
            ResetProperties();
        }
    }
}
