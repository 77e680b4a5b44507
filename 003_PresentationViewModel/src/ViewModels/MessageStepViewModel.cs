/*
 * Edits a message step: a message capped at 60 characters and a display time that is either whole
 * seconds or permanent, validated in ToModel before a MessageStep is built. A text assistant can
 * propose up to three rewrites: the SuggestMessage command clears old results, marks analysis as
 * in progress and calls the assistant on a new thread, whose result fills MessageSuggestions or
 * shows a no-suggestions or error message. Picking a suggestion through SetMessage replaces the
 * message, clears the list and raises MessageIsSetBySuggestion, while any other change to the
 * message lowers that flag again. The suggestion and progress properties are written from that
 * worker thread, so their change events are raised from it.
 */
using Domain.AIAssistants;
using Domain.Exceptions;
using Domain.Models.AutomaticScripts;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Logging;
using Common.Helpers;

namespace Presentation.ViewModel.ViewModels
{
    public class MessageStepViewModel : StepViewModel<MessageStep>
    {
        /// <summary>
        /// Which input the view should focus: Message after a reset or load, Duration when the
        /// duration option becomes checked.
        /// </summary>
        public enum MessageStepFocusField
        {
            None,
            Message,
            Duration
        }

        private readonly ITextAssistant textAssistant;

        /// <summary>
        /// Passed to the assistant as MaxSuggestions.
        /// </summary>
        private const int MaxMessageSuggestionsCount = 3;

        private MessageStepFocusField _focusedElement;
        private string _message;
        private bool _isDurationChecked;
        private bool _isPermanentChecked;
        private string _duration;
        private string _durationThresholdsText;
        private TimeSpan _durationMin;
        private TimeSpan _durationMax;
        private bool _isTextAssistantAnalysisInProgress;
        /// <summary>
        /// Set to an empty array during construction through ResetProperties, before anything reads
        /// MessageSuggestionsAreVisible.
        /// </summary>
        private IEnumerable<string> _messageSuggestions;
        private bool _noSuggestionsMessageIsVisible;
        private bool _textAssistantErrorMessageIsVisible;
        private bool _messageIsSetBySuggestion;

        private IRelayCommand _suggestMessage;
        private IRelayCommand _hideTextAssitantMessages;
        private ICommand _setMessage;
        private IRelayCommand _keepOriginalMessage;

        public MessageStepViewModel(string title,
                                    string iconFileName,
                                    ITextAssistant textAssistant)
            : base(title, iconFileName, "")
        {
            this.textAssistant = textAssistant ?? throw new ArgumentNullException(nameof(textAssistant));

            ResetProperties();
        }

        public string MessageText => Resources.Message;
        public string DisplayDurationText => Resources.DisplayDuration;
        public string DurationText => Resources.Duration;
        public string PermanentText => Resources.Permanent;
        public string PersistentDisplayUntilUserActionText => Resources.PersistentDisplayUntilUserAction;
        public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
        public string SecondsText => Resources.Seconds;

        public string AIIconDarkGrey => "pack://application:,,,/Themes/Icons/wand_darkgrey.svg";
        public string AIIconLightGrey => "pack://application:,,,/Themes/Icons/wand_lightgrey.svg";
        public string AIIconLightBlue => "pack://application:,,,/Themes/Icons/wand_lightblue.svg";
        public string AIIconRed => "pack://application:,,,/Themes/Icons/wand_red.svg";
        public string AnalyseInProgressText => Resources.AnalyseInProgress;
        public string KeepOriginalMessageText => Resources.KeepOriginalMessage;
        public string NoSuggestionsForYourText => Resources.NoSuggestionsForYourText;
        public string TextAssistantErrorText => Resources.AnalysisFailedDueToTechnicalIssues;
        public string EnrichAndRetryText => Resources.EnrichAndRetry;
        public string SuggestImprovementsText => Resources.SuggestImprovements;
        public string RetryText => Resources.Retry;
        public string CancelText => Resources.Cancel;
        public string RetryIcon => "pack://application:,,,/Themes/Icons/refresh-clockwise_lightgrey.svg";
        public string ClearIcon => "pack://application:,,,/Themes/Icons/xmark_lightgrey.svg";
        public string KeepOriginalMessageIcon => "pack://application:,,,/Themes/Icons/shapeoval_darkgrey.svg";

        public MessageStepFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (_message != value)
                {
                    // Input longer than 60 characters keeps only its first 60; the same 60 appears
                    // in the character counter and as the per-suggestion limit sent to the
                    // assistant.
                    _message = TrimInputToMaxLength(value, 60);
                    OnPropertyChanged(nameof(Message));
                    // NumberOfCharactersText is derived from Message, so its change is raised here
                    // as well.
                    OnPropertyChanged(nameof(NumberOfCharactersText));
                    // SuggestMessage can run only for a non-blank message, so the command must
                    // re-query its state on each change.
                    SuggestMessage.NotifyCanExecuteChanged();
                    // Any change lowers the flag; SetMessageWith raises it again after assigning,
                    // so only a message taken from a suggestion keeps it true.
                    MessageIsSetBySuggestion = false;
                }
            }
        }
        public string NumberOfCharactersText => GetNumberOfCharactersText();

        public bool IsDurationChecked
        {
            get => _isDurationChecked;
            set
            {
                if (_isDurationChecked != value)
                {
                    _isDurationChecked = value;
                    OnPropertyChanged(nameof(IsDurationChecked));
                    // Only moves focus to the duration input when the option becomes checked;
                    // IsPermanentChecked is left unchanged here.
                    SetDuration();
                }
            }
        }

        public bool IsPermanentChecked 
        {
            get => _isPermanentChecked;
            set
            {
                if (_isPermanentChecked != value)
                {
                    _isPermanentChecked = value;
                    OnPropertyChanged(nameof(IsPermanentChecked));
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

        public bool IsTextAssistantAnalysisInProgress
        {
            get => _isTextAssistantAnalysisInProgress;
            set
            {
                if (_isTextAssistantAnalysisInProgress != value)
                {
                    _isTextAssistantAnalysisInProgress = value;
                    OnPropertyChanged(nameof(IsTextAssistantAnalysisInProgress));
                }
            }
        }

        public IEnumerable<string> MessageSuggestions
        {
            get => _messageSuggestions;
            set
            {
                if (_messageSuggestions != value)
                {
                    _messageSuggestions = value;
                    OnPropertyChanged(nameof(MessageSuggestions));
                    OnPropertyChanged(nameof(MessageSuggestionsAreVisible));
                }
            }
        }

        /// <summary>
        /// True once at least one suggestion is held; clearing the list sets it back to false.
        /// </summary>
        public bool MessageSuggestionsAreVisible => MessageSuggestions.Any();

        public bool NoSuggestionsMessageIsVisible
        {
            get => _noSuggestionsMessageIsVisible;
            set
            {
                if (_noSuggestionsMessageIsVisible != value)
                {
                    _noSuggestionsMessageIsVisible = value;
                    OnPropertyChanged(nameof(NoSuggestionsMessageIsVisible));
                    // RetrySuggestIsVisible depends on both message flags, so each of their
                    // setters raises it.
                    OnPropertyChanged(nameof(RetrySuggestIsVisible));
                }
            }
        }

        public bool TextAssistantErrorMessageIsVisible
        {
            get => _textAssistantErrorMessageIsVisible;
            set
            {
                if (_textAssistantErrorMessageIsVisible != value)
                {
                    _textAssistantErrorMessageIsVisible = value;
                    OnPropertyChanged(nameof(TextAssistantErrorMessageIsVisible));
                    OnPropertyChanged(nameof(RetrySuggestIsVisible));
                }
            }
        }

        public bool MessageIsSetBySuggestion
        {
            get => _messageIsSetBySuggestion;
            set
            {
                // There is no equality check here, so assigning the same value still raises a
                // change event.
                _messageIsSetBySuggestion = value;
                OnPropertyChanged(nameof(MessageIsSetBySuggestion));
            }
        }

        public bool RetrySuggestIsVisible => NoSuggestionsMessageIsVisible || TextAssistantErrorMessageIsVisible;

        public IRelayCommand SuggestMessage
        {
            get
            {
                // SuggestMessageCanExecute decides whether the command is enabled; Message's
                // setter triggers the re-check.
                _suggestMessage ??= new RelayCommand(SuggestMessageMethod, SuggestMessageCanExecute);
                return _suggestMessage;
            }
        }

        public IRelayCommand HideTextAssitantMessages
        {
            get
            {
                _hideTextAssitantMessages ??= new RelayCommand(HideTextAssitantMessagesMethod);
                return _hideTextAssitantMessages;
            }
        }

        public ICommand SetMessage
        {
            get
            {
                // Generic command whose parameter is the chosen suggestion text.
                _setMessage ??= new RelayCommand<string>(SetMessageWith);
                return _setMessage;
            }
        }

        public IRelayCommand KeepOriginalMessage
        {
            get
            {
                // Keeping the original only empties the suggestion list; Message stays as typed.
                _keepOriginalMessage ??= new RelayCommand(ClearMessageSuggestions);
                return _keepOriginalMessage;
            }
        }
 
        public override MessageStep ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateMessage();
            ValidateDuration();
        }

        private void ValidateMessage()
        {
            if (MessageIsInvalid()) throw new InvalidInputException(Resources.InvalidMessageField);
        }

        private bool MessageIsInvalid()
        {
            return string.IsNullOrWhiteSpace(Message);
        }

        private void ValidateDuration()
        {
            // The duration text is checked only while the timed option is selected; in permanent
            // mode it is ignored.
            if (IsDurationChecked && DurationIsInvalid())
                throw new InvalidInputException(Resources.InvalidDisplayDurationField);
        }

        /// <summary>
        /// Checks in order: empty text, then not a positive integer, then range, so ToInt only
        /// parses text that passed the integer check. Example: "abc" fails the integer check, while
        /// "30" becomes 30 seconds and then fails only if it lies outside DurationMin..DurationMax.
        /// </summary>
        private bool DurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(Duration)) return true;
            if (FieldValidator.InputIsNotAPositiveInteger(Duration)) return true;

            return FieldValidator.TimeSpanIsOutOfRange(TimeSpan.FromSeconds(Duration.ToInt()), DurationMin, DurationMax);
        }

        private MessageStep GetModelFromProperties()
        {
            return new MessageStep(GetMessage(), GetDuration());
        }

        private string GetMessage()
        {
            return Message;
        }

        private Maybe<TimeSpan> GetDuration()
        {
            // Example: with the timed option checked and Duration "45", the model gets 45 seconds;
            // unchecked, it gets Nothing, which a later fill shows as the permanent option.
            return IsDurationChecked ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(Duration.ToInt()))
                                     : Maybe<TimeSpan>.Nothing;
        }

        public override void ResetProperties()
        {
            FillMessageField(string.Empty);
            FillDurationFromTimeSpan(MessageStep.DefaultDuration);
            // Stops the progress indicator and clears suggestions and both assistant messages, so
            // a reset form shows no leftover assistant output.
            ClearAIAssistantFields();
            // Set last because checking the duration option during the fill may have moved focus
            // to Duration.
            FocusedElement = MessageStepFocusField.Message;
        }

        private void FillMessageField(string message)
        {
            Message = message;
        }

        private void FillDurationFromTimeSpan(Maybe<TimeSpan> duration)
        {
            // Both flags come from the same HasValue, so after a fill exactly one of them is true;
            // Nothing leaves Duration empty with the permanent option checked.
            IsDurationChecked = duration.HasValue;
            IsPermanentChecked = !duration.HasValue;
            Duration = duration.HasValue ? duration.Value.TotalSeconds.ToNonScientificString() : string.Empty;
            DurationMin = MessageStep.DurationMin;
            DurationMax = MessageStep.DurationMax;
            // Built from the bounds just assigned above, so it has to follow them.
            DurationThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DurationMin, DurationMax);
        }

        private void ClearAIAssistantFields()
        {
            IsTextAssistantAnalysisInProgress = false;
            ClearMessageSuggestions();
            HideTextAssitantMessagesMethod();
        }

        private void SetDuration()
        {
            if (IsDurationChecked)
                FocusedElement = MessageStepFocusField.Duration;
        }

        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            // Null is returned unchanged and only longer input is cut. Example: 64 characters with
            // a maximum of 60 returns Substring(0, 60).
            return input?.Length > maxInputLength ? input.Substring(0, maxInputLength) : input;
        }

        private string GetNumberOfCharactersText()
        {
            int currentNumberOfCharacters = Message?.Length ?? 0;
            // Example: a 12-character message gives "12/60", a space, the lowercased localized
            // Characters text and a period; a null message counts as 0.
            return $"{currentNumberOfCharacters}/{60} {Resources.Characters.ToLower()}.";
        }

        private void SuggestMessageMethod()
        {
            Log.Debug("Starting to get message suggestions from text assistant");

            // Clearing the list and both messages first lets a retry start from a blank state,
            // with only the progress indicator showing.
            ClearMessageSuggestions();
            HideTextAssitantMessagesMethod();

            // Set before the thread starts, so the reset in the finally block of even a quick
            // reply comes after it.
            IsTextAssistantAnalysisInProgress = true;

            // The call to the assistant runs on its own thread, so the command returns without
            // waiting for the reply.
            var thread = new Thread(RetrieveMessageSuggestions);
            thread.Start();
        }

        private void ClearMessageSuggestions()
        {
            MessageSuggestions = Array.Empty<string>();
        }

        private void HideTextAssitantMessagesMethod()
        {
            NoSuggestionsMessageIsVisible = false;
            TextAssistantErrorMessageIsVisible = false;
        }

        private void RetrieveMessageSuggestions()
        {
            try
            {
                // Message is read on the worker thread at this point, so the text sent is whatever
                // it holds when the thread runs.
                Log.Debug("Trying to get message suggestions from text assistant for message: " + Message);

                // Asks for at most three suggestions of at most 60 characters each, the same limit
                // as the message field.
                var suggestions = textAssistant.SuggestLike(Message, new TextAssistantOptions { MaxSuggestions = MaxMessageSuggestionsCount, MaxCharactersPerSuggestion = 60 });

                Log.Debug($"Message suggestions received from text assistant with status: {suggestions.Status}");

                HandleSuggestionsResult(suggestions);
            }
            catch(DomainException ex)
            {
                Log.Critical("Domain error occurred when getting suggestions from text assistant", ex.Message);

                ShowTextAssisantErrorMessage();
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred when getting suggestions from text assistant", ex.Message);

                ShowTextAssisantErrorMessage();
            }
            finally
            {
                // Runs on success and on every failure, so the progress indicator always stops
                // once the thread ends.
                IsTextAssistantAnalysisInProgress = false;
            }
        }

        private void HandleSuggestionsResult(SuggestionsResult result)
        {
            // Error and any status not listed here both show the error message.
            switch (result.Status)
            {
                case StatusType.Available:
                    // An Available result with no items still ends with the no-suggestions
                    // message, because FillMessageSuggestions tests the list itself.
                    FillMessageSuggestions(result.Suggestions);
                    break;
                case StatusType.Empty:
                    FillMessageSuggestions(Enumerable.Empty<string>());
                    break;
                case StatusType.Error:
                default:
                    ShowTextAssisantErrorMessage();
                    break;
            }
        }

        private void FillMessageSuggestions(IEnumerable<string> suggestions)
        {
            MessageSuggestions = suggestions;
            // Evaluated on the list just assigned; Any enumerates it, so a lazy sequence from the
            // assistant is enumerated here as well as by the view.
            NoSuggestionsMessageIsVisible = !MessageSuggestions.Any();
        }

        private void ShowTextAssisantErrorMessage()
        {
            TextAssistantErrorMessageIsVisible = true;
        }

        private bool SuggestMessageCanExecute()
        {
            // A message that is empty or only whitespace disables the command.
            return !string.IsNullOrWhiteSpace(Message);
        }

        private void SetMessageWith(string suggestion)
        {
            // The Message setter cuts the text to 60 characters and lowers
            // MessageIsSetBySuggestion, so the flag must be raised only after it.
            Message = suggestion;
            ClearMessageSuggestions();
            MessageIsSetBySuggestion = true;
        }

        public override void UpdateWith(MessageStep messageStep)
        {
            // Loads an existing step into the message and duration fields, then puts focus back on
            // the message.
            FillMessageField(messageStep.Message);
            FillDurationFromTimeSpan(messageStep.Duration);
            FocusedElement = MessageStepFocusField.Message;
        }
    }
}
