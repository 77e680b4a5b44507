/*
 * Edits a DischargeSocket single-test model through bindable properties. ResetProperties copies
 * the model's voltage, measurement type, maximum discharge time and duration into flags and text
 * fields, together with the allowed ranges for both times. ToModel turns those fields back into a
 * new DischargeSocket. Before building, it validates the two typed time fields against the ranges
 * loaded from the model, then maps the selection flags to enum values. Any field that fails raises
 * InvalidSingleTestTypeInputException naming that field. The held model is the only source of
 * defaults and ranges, so UpdateWith replaces it and reloads every field, discarding edits not yet
 * turned into a model.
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
    /// View model for the socket variant of the discharge test. Each settable property raises a
    /// change notification only when its value actually changes, so a reset that leaves a value
    /// unchanged does not notify for it.
    /// </summary>
    public class DischargeSocketViewModel : SingleTestViewModel<DischargeSocket>
    {
        /// <summary>
        /// Model whose values and ranges fill the fields on each reset. It is replaced by
        /// UpdateWith and is not modified here, since ToModel builds a fresh instance.
        /// </summary>
        private DischargeSocket dischargeSocket;
        /// <summary>
        /// Three independent voltage flags. Nothing here keeps them mutually exclusive, so if
        /// several are true GetDischargeVoltage picks the first in the order 34 V, 60 V, 120 V.
        /// </summary>
        private bool _is34VSelected;
        private bool _is60VSelected;
        private bool _is120VSelected;
        /// <summary>
        /// Measurement-type flags, resolved the same way, with Socket taking precedence over
        /// Tripod.
        /// </summary>
        private bool _isSocketSelected;
        private bool _isTripodSelected;
        /// <summary>
        /// Held as text so any typed value can be stored and later rejected by validation; it is
        /// read as seconds.
        /// </summary>
        private string _maximumDischargeTime;
        private string _maximumDischargeTimeThresholdsText;
        /// <summary>
        /// Allowed range copied from the model on reset and used by validation; the thresholds text
        /// is derived from the same pair.
        /// </summary>
        private TimeSpan _maximumDischargeTimeMin;
        private TimeSpan _maximumDischargeTimeMax;
        /// <summary>
        /// Whole-number duration text, interpreted in the unit held in _selectedDurationUnit rather
        /// than always in seconds.
        /// </summary>
        private string _duration;
        private string _durationThresholdsText;
        private TimeSpan _durationMin;
        private TimeSpan _durationMax;
        private string _selectedDurationUnit;

        /// <summary>
        /// A null model is rejected here because ResetProperties dereferences it immediately to
        /// populate every field.
        /// </summary>
        public DischargeSocketViewModel(string title, string iconFileName, DischargeSocket dischargeSocket) : base(title, iconFileName, "")
        {
            this.dischargeSocket = dischargeSocket ?? throw new ArgumentNullException(nameof(dischargeSocket));
            ResetProperties();
        }

        public string DischargeVoltageLimitText => Resources.DischargeVoltageLimit;
        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string MaximumDischargeTimeText => Resources.MaximumDischargeTime;
        public string DurationSymbolUpperCaseText => Resources.DurationSymbolUpperCase;
        public string DurationText => Resources.Duration;
        public string VoltageMeasurementText => Resources.VoltageMeasurement;
        public string U34VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._34V);
        public string U60VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._60V);
        public string U120VText => DischargeVoltageProvider.ToResourceString(DischargeVoltage._120V);
        public string SocketText => Resources.Socket;
        public string TripodText => Resources.Tripod;
        public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
        public string SecondsText => Resources.Seconds;

        /// <summary>
        /// Unit choices obtained from TimeFormatProvider on each reset.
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

        public bool IsSocketSelected
        {
            get => _isSocketSelected;
            set
            {
                if (_isSocketSelected != value)
                {
                    _isSocketSelected = value;
                    OnPropertyChanged(nameof(IsSocketSelected));
                }
            }
        }

        public bool IsTripodSelected
        {
            get => _isTripodSelected;
            set
            {
                if (_isTripodSelected != value)
                {
                    _isTripodSelected = value;
                    OnPropertyChanged(nameof(IsTripodSelected));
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

        public string Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        public string DurationThresholdsText
        {
            get => _durationThresholdsText;
            set
            {
                if (_durationThresholdsText != value)
                {
                    _durationThresholdsText = value;
                    OnPropertyChanged(nameof(DurationThresholdsText));
                }
            }
        }

        public TimeSpan DurationMin
        {
            get => _durationMin;
            set
            {
                if (_durationMin != value)
                {
                    _durationMin = value;
                    OnPropertyChanged(nameof(DurationMin));
                }
            }
        }

        public TimeSpan DurationMax
        {
            get => _durationMax;
            set
            {
                if (_durationMax != value)
                {
                    _durationMax = value;
                    OnPropertyChanged(nameof(DurationMax));
                }
            }
        }

        public string SelectedDurationUnit
        {
            get => _selectedDurationUnit;
            set
            {
                if (_selectedDurationUnit != value)
                {
                    _selectedDurationUnit = value;
                    OnPropertyChanged(nameof(SelectedDurationUnit));
                    // Changing the unit also announces Duration, because the same number stands
                    // for a different span in another unit.
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        /// <summary>
        /// Validation must run first, because GetMaximumDischargeTime and GetDuration parse the
        /// text without any checks. The voltage and measurement flags are not checked in Validate;
        /// they fail only while the model is built. For example, a MaximumDischargeTime of "abc"
        /// throws before any parsing. A valid time with no voltage flag set passes Validate and
        /// then throws from GetDischargeVoltage.
        /// </summary>
        public override DischargeSocket ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            // Maximum discharge time is checked before duration, so when both are bad the
            // exception names the discharge time.
            ValidateMaximumDischargeTime();
            ValidateDuration();
        }

        private void ValidateMaximumDischargeTime()
        {
            if (MaximumDischargeTimeIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest,
                    Resources.MaximumDischargeTime, Resources.DischargeTimeSocket), SingleTestType.DischargeSocket);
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

        private void ValidateDuration()
        {
            if (DurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest,
                    Resources.Duration, Resources.DischargeTimeSocket), SingleTestType.DischargeSocket);
            }
        }

        /// <summary>
        /// Same order as for the discharge time, except that the text must be a positive integer.
        /// It is converted with the selected unit before the range test, so "3" can pass or fail
        /// depending on that unit.
        /// </summary>
        private bool DurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(Duration))
            {
                return true;
            }

            if (FieldValidator.InputIsNotAPositiveInteger(Duration))
            {
                return true;
            }

            var timeSpanDuration = TimeFormatProvider.GetTimeSpanFromIntAndUnit(Duration.ToInt(), SelectedDurationUnit);
            return FieldValidator.TimeSpanIsOutOfRange(
                timeSpanDuration,
                DurationMin,
                DurationMax);
        }

        private DischargeSocket GetModelFromProperties()
        {
            return new DischargeSocket(
                GetDischargeVoltage(),
                GetDischargeMeasureType(),
                GetMaximumDischargeTime(),
                GetDuration());
        }

        /// <summary>
        /// Returns the voltage for the first set flag in a fixed order. If no flag is set, for
        /// instance after a reset from a model whose voltage is none of the three values, it throws
        /// the same field error used by validation, naming the voltage limit field.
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
                Resources.DischargeVoltageLimit, Resources.DischargeTimeSocket),
                SingleTestType.DischargeSocket);
        }

        /// <summary>
        /// Socket wins over Tripod if both flags are set. If neither is set, the error names the
        /// voltage measurement field.
        /// </summary>
        private DischargeMeasureType GetDischargeMeasureType()
        {
            if (IsSocketSelected)
            {
                return DischargeMeasureType.Socket;
            }

            if (IsTripodSelected)
            {
                return DischargeMeasureType.Tripod;
            }

            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest,
                Resources.VoltageMeasurement, Resources.DischargeTimeSocket),
                SingleTestType.DischargeSocket);
        }

        private TimeSpan GetMaximumDischargeTime()
        {
            return TimeSpan.FromSeconds(MaximumDischargeTime.ToDouble());
        }

        /// <summary>
        /// Uses the same int-and-unit conversion as DurationIsInvalid, so the model receives
        /// exactly the span that was range-checked.
        /// </summary>
        private TimeSpan GetDuration()
        {
            return TimeFormatProvider.GetTimeSpanFromIntAndUnit(Duration.ToInt(), SelectedDurationUnit);
        }

        /// <summary>
        /// Each flag is recomputed from the model, so when the model's voltage is one of the three
        /// values exactly one voltage flag is true. For example, a 60 V model yields false, true,
        /// false.
        /// </summary>
        public override void ResetProperties()
        {
            Is34VSelected = dischargeSocket.DischargeVoltage == DischargeVoltage._34V;
            Is60VSelected = dischargeSocket.DischargeVoltage == DischargeVoltage._60V;
            Is120VSelected = dischargeSocket.DischargeVoltage == DischargeVoltage._120V;

            IsSocketSelected = dischargeSocket.DischargeMeasureType == DischargeMeasureType.Socket;
            IsTripodSelected = dischargeSocket.DischargeMeasureType == DischargeMeasureType.Tripod;

            // Both fill methods overwrite the user's text with the model's values, so calling this
            // discards unsaved edits.
            FillMaximumDischargeTimeFromTimeSpan();
            FillDurationFromTimeSpan();
            TimeUnits = TimeFormatProvider.GetTimeUnits();
        }

        private void FillMaximumDischargeTimeFromTimeSpan()
        {
            // Total seconds, including fractions, become the editable text, which
            // MaximumDischargeTimeIsInvalid later parses back as seconds.
            MaximumDischargeTime = dischargeSocket.MaximumDischargeTime.TotalSeconds.ToNonScientificString();
            MaximumDischargeTimeMin = dischargeSocket.MaximumDischargeTimeMin;
            MaximumDischargeTimeMax = dischargeSocket.MaximumDischargeTimeMax;

            // Built after the min and max are assigned, since it reads those properties.
            MaximumDischargeTimeThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(
                MaximumDischargeTimeMin, MaximumDischargeTimeMax);
        }

        private void FillDurationFromTimeSpan()
        {
            (int time, string unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(dischargeSocket.Duration);
            // The unit is set before the number so the pair matches the split returned by
            // TimeFormatProvider; the unit setter also raises a Duration notification.
            SelectedDurationUnit = unit;

            Duration = time.ToString();
            DurationMin = dischargeSocket.DurationMin;
            DurationMax = dischargeSocket.DurationMax;

            DurationThresholdsText =
                TimeFormatProvider.GetTimeThresholdsMessageFrom(DurationMin, DurationMax);
        }

        /// <summary>
        /// Replaces the held model and reloads every field and range from it, so later resets and
        /// validation use the new model's limits.
        /// </summary>
        public override void UpdateWith(DischargeSocket dischargeSocket)
        {
            this.dischargeSocket = dischargeSocket;
            ResetProperties();
        }
    }
}
