/*
 * Display model for one visual-inspection measure: the constructor extracts the
 * VisualInspectionResult from the MeasureResult and fills name, type, description, status message
 * and execution time once through InitilizeProperties, while StatusIcon and IsSatisfy are
 * recomputed from the result on every read. The ShowDetails command passes this instance to the
 * details dialog, which builds the instruction tree from VisualInspectionResult.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.VisualInspections;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class VisualInpectionResultViewModel : ViewModel
    {
        private IDateTimeHumanizer dateTimeHumanizer;
        private readonly IVisualInpectionResultDetailsDialog showResultDetailsDialog;

        #region Constructor
        public VisualInpectionResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer,
              IVisualInpectionResultDetailsDialog showResultDetailsDialog)
        {
            // Assigned first because InitilizeProperties and every derived getter read
            // VisualInspectionResult.
            VisualInspectionResult = measureResult.GetResult<VisualInspectionResult>();
            this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
            this.showResultDetailsDialog = showResultDetailsDialog ?? throw new ArgumentNullException(nameof(showResultDetailsDialog));
            // Runs last so the result and both injected services are in place before any property
            // is set.
            InitilizeProperties();
        }
        #endregion

        #region Properties

        public VisualInspectionResult VisualInspectionResult { get; }
        public string MessageIcon { get { return GetIcon("message_lightgrey.svg"); } }
        public string VisualInspectionIcon { get { return GetIcon("eye_lightgrey.svg"); } }
        public string ShowDetailsText { get { return Resources.ShowDetails; } }
        public string InstructionsText { get { return Resources.Instructions; } }

        public string Name
        {
            get { return _name; }
            set
            {
                // These setters raise PropertyChanged only when the value differs, so the
                // assignments in InitilizeProperties notify each property once.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        public string Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }
        public string HumanizedExecutedAt
        {
            get { return humanizedExecutedAt; }
            set
            {
                if (humanizedExecutedAt != value)
                {
                    humanizedExecutedAt = value;
                    OnPropertyChanged(nameof(HumanizedExecutedAt));
                }
            }
        }
        /// <summary>
        /// Computed on each read from the result's status; no change notification is raised for it.
        /// </summary>
        public string StatusIcon
        {
            get { return GetStatusIcon(); }
        }
        public string MessageStatus
        {
            get { return messageStatus; }
            set
            {
                if (messageStatus != value)
                {
                    messageStatus = value;
                    OnPropertyChanged(nameof(MessageStatus));
                }
            }
        }
        /// <summary>
        /// True only for MeasureStatus.Success; every other status, including Performed, gives
        /// false.
        /// </summary>
        public bool IsSatisfy
        {
            get { return GetSatisfaction(); }
        }
        public bool CurrentMeasureCreated
        {
            get { return _currentMeasureCreated; }
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                _currentMeasureCreated = value;
                OnPropertyChanged(nameof(CurrentMeasureCreated));
            }
        }
        private bool GetSatisfaction()
        {
            if (VisualInspectionResult.Status == MeasureStatus.Success)
                return true;

            return false;
        }       
        #endregion

        #region Properties Private Fields
        private string _name;
        private string _type;
        private string description;
        private string humanizedExecutedAt;
        private string messageStatus;
        private bool _currentMeasureCreated;
        #endregion

        #region Commands

        private IRelayCommand _showDetails;
        public IRelayCommand ShowDetails
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command.
                _showDetails ??= new RelayCommand(ShowDetailsMethod);
                return _showDetails;
            }
        }
        #endregion

        #region Private Methods
        private string GetStatusIcon()
        {
            return VisualInspectionResult.Status.GetStatusIcon();
        }

        private string GetHumanizedDateTime()
        {
            // Formats with the current culture's short date and short time patterns, joined by a
            // single space.
            var date = VisualInspectionResult.ExecutedAt;
            return date.ToShortDateString() + " " + date.ToShortTimeString();
        }

        private void InitilizeProperties()
        {
            Name = VisualInspectionResult.Name;
            // Type is always the localized visual-inspection label and is not taken from the
            // result.
            Type = Resources.VisualInspection;
            Description = GetDescription();
            MessageStatus = GetMessageStatus();
            HumanizedExecutedAt = GetHumanizedDateTime();
            CurrentMeasureCreated = true;
        }

        private string GetDescription()
        {
            // Null, empty or whitespace-only descriptions are replaced by the localized
            // DescriptionEmpty text.
            if (string.IsNullOrWhiteSpace(VisualInspectionResult.Description))
                return Resources.DescriptionEmpty;

            return VisualInspectionResult.Description;
        }

        private string GetMessageStatus()
        {
            // Only Success maps to the all-verified message; NotPerformed, Failed, NotApplicable
            // and Performed share the not-verified message, and any other value, such as Aborted,
            // throws NotImplementedException, which leaves the constructor because
            // InitilizeProperties calls this.
            return VisualInspectionResult.Status switch
            {
                MeasureStatus.NotPerformed => Resources.SomeInstructionsNotVerified,
                MeasureStatus.Success => Resources.AllInstructionsVerifiedSuccessfully,
                MeasureStatus.Failed => Resources.SomeInstructionsNotVerified,
                MeasureStatus.NotApplicable => Resources.SomeInstructionsNotVerified,
                MeasureStatus.Performed => Resources.SomeInstructionsNotVerified,
                _ => throw new NotImplementedException()
            };
        }

        private void ShowDetailsMethod()
        {
            // Passes this instance so the dialog can read both the display fields and
            // VisualInspectionResult.InstructionsResults.
            showResultDetailsDialog.Show(this);
        }

        #endregion
    }
}
