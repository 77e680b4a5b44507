/*
 * Collects a name, description and device preferences for a new profile, or imports a profile from
 * a file, and saves the result to the current device. Show stores the device, resets every field
 * to the default preferences read in the constructor and opens the popup. Each editable setter
 * raises change notifications and re-evaluates the Ok command, which is enabled only by a
 * non-blank name. Saving and importing each run on a new thread while a waiting dialog is shown.
 * On success the worker closes the waiting dialog and this dialog through the dispatcher, shows a
 * message and publishes an event. A connection-lost event closes the dialog from whatever thread
 * raises it.
 */
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.Profiles.SharedTypes;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using Domain.Application.Providers;
using Resources = Presentation.ViewModel.Languages.Resources;

namespace Presentation.ViewModel.ViewModels
{
    public class AddProfileViewModelDialog : DialogViewModel, IAddProfileDialog
    {
        private readonly IProfileService profileService;
        private readonly IImportExportProfileContext importExportProfileContext;
        private readonly IOpenFileDialog openFileDialog;
        private readonly IDeviceImportService importService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        
        /// <summary>
        /// Null until Show is called; the worker threads read it when they save or import, so Show
        /// must run before either command.
        /// </summary>
        private Device currentDevice;
        /// <summary>
        /// Read once in the constructor and reused by every Show, both to fill the fields and as
        /// the baseline that the *HasChanged checks compare against.
        /// </summary>
        private readonly ProfilePreferences defaultPreferences;

        public AddProfileViewModelDialog(IProfileService profileService, IImportExportProfileContext importExportProfileContext,
            IOpenFileDialog openFileDialog, IDeviceImportService importService, IUserInteraction userInteraction, IEventAggregator eventAggregator, IProfilePreferencesProvider profilePreferencesProvider)
        {
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            this.importExportProfileContext = importExportProfileContext ?? throw new ArgumentNullException(nameof(importExportProfileContext));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
            this.importService = importService ?? throw new ArgumentNullException(nameof(importService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Checked on its own because the provider itself is not kept; only its default
            // preferences are stored.
            if (profilePreferencesProvider == null)
                throw new ArgumentNullException(nameof(profilePreferencesProvider));
            defaultPreferences = profilePreferencesProvider.GetDefaultPreferences();

            // The handler is registered once per instance, so it reacts whether or not the dialog
            // is currently shown.
            Subscribe();
        }
        
        public string Title => Resources.NewProfile;

        public string Icon => "pack://application:,,,/Themes/Icons/add_darkgrey_small.png";
        public string IconBack => "pack://application:,,,/Themes/Icons/back.png";
        public string IconOK => "pack://application:,,,/Themes/Icons/check_brown.png";
        public string IconLanguage => "pack://application:,,,/Themes/Icons/language_lightgrey.png";
        public string IconScreenLayout => "pack://application:,,,/Themes/Icons/bullet-list_lightgrey.png";
        public string IconDateFormat => "pack://application:,,,/Themes/Icons/calendar_lightgrey.png";
        public string IconAlarm => "pack://application:,,,/Themes/Icons/bell_lightgrey.png";
        public string IconTimeFormat => "pack://application:,,,/Themes/Icons/clock_lightgrey.png";
        public string IconSound => "pack://application:,,,/Themes/Icons/volume-up_lightgrey.png";
        public string IconBrightness => "pack://application:,,,/Themes/Icons/sun_lightgrey.png";
        public string IconImport => "pack://application:,,,/Themes/Icons/download_565D6D.svg";

        public string OKText => Resources.OK;
        public string BackText => Resources.Back;
        public string IgnoreText => Resources.Ignore;
        public string NameText => Resources.Name;
        public string DescriptionText => Resources.Description;
        public string ImportProfileText => Resources.ImportFromFile;

        public string PreferencesText => Resources.Preferences;
        public string DeviceLanguageText => Resources.DeviceLanguage;
        public string MeasurementDisplayText => Resources.MeasurementDisplay;
        public string DateFormatText => Resources.DateFormat;
        public string TimeFormatText => Resources.TimeFormat;
        public string EndOfMeasurementBeepText => Resources.EndOfMeasurementBeep;
        public string TouchScreenSoundText => Resources.TouchScreenSound;
        public string ScreenBrightnessText => Resources.ScreenBrightness;
        /// <summary>
        /// Built on each read from the bound values, for example "Level 5/10" when
        /// SelectedBrightness is 5 and BrightnessMax is 10; the brightness setters raise
        /// notifications for these texts.
        /// </summary>
        public string LevelMinText => $"{Resources.Level} {BrightnessMin}";
        public string LevelMaxText => $"{Resources.Level} {BrightnessMax}";
        public string CurrentLevelText => $"{Resources.Level} {SelectedBrightness}/{BrightnessMax}";

        /// <summary>
        /// Each read calls the provider again. The Selected* values must match items from these
        /// lists for the reverse conversions in the *HasChanged methods and GetFilledPreferences to
        /// work.
        /// </summary>
        public IEnumerable<LanguageViewModel> Languages => LanguageViewModelProvider.GetLanguages();
        public IEnumerable<string> ScreenLayouts => ProfilePreferencesDetailProvider.GetScreenLayouts();
        public IEnumerable<string> DateFormats => DateFormatProvider.GetDateFormats();
        public IEnumerable<string> AlarmStatus => ProfilePreferencesDetailProvider.GetAlarmStatus();
        public IEnumerable<string> TimeFormats => TimeFormatProvider.GetTimeFormats();
        public IEnumerable<string> TouchSoundStatus => ProfilePreferencesDetailProvider.GetTouchSoundStatus();

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                // The raw value is compared with the stored trimmed value, so assigning the same
                // over-long text twice passes this check both times and raises the notifications
                // again.
                if (_name != value)
                {
                    // Keeps at most 24 characters; a 30-character entry is stored as its first 24.
                    _name = TrimInputToMaxLength(value, 24);
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    // OkCanExecute depends on Name, so the Ok button is re-queried as soon as the
                    // text changes.
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    // Keeps at most 250 characters of the description.
                    _description = TrimInputToMaxLength(value, 250);
                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        
        private LanguageViewModel _selectedLanguage;
        public LanguageViewModel SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;
                    OnPropertyChanged(nameof(SelectedLanguage));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        
        private string _selectedScreenLayout;
        public string SelectedScreenLayout
        {
            get => _selectedScreenLayout;
            set
            {
                if (_selectedScreenLayout != value)
                {
                    _selectedScreenLayout = value;
                    OnPropertyChanged(nameof(SelectedScreenLayout));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private string _selectedDateFormat;
        public string SelectedDateFormat
        {
            get => _selectedDateFormat;
            set
            {
                if (_selectedDateFormat != value)
                {
                    _selectedDateFormat = value;
                    OnPropertyChanged(nameof(SelectedDateFormat));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private string _selectedAlarmStatus;
        public string SelectedAlarmStatus
        {
            get => _selectedAlarmStatus;
            set
            {
                if (_selectedAlarmStatus != value)
                {
                    _selectedAlarmStatus = value;
                    OnPropertyChanged(nameof(SelectedAlarmStatus));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private string _selectedTimeFormat;
        public string SelectedTimeFormat
        {
            get => _selectedTimeFormat;
            set
            {
                if (_selectedTimeFormat != value)
                {
                    _selectedTimeFormat = value;
                    OnPropertyChanged(nameof(SelectedTimeFormat));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        
        private string _selectedTouchSoundStatus;
        public string SelectedTouchSoundStatus
        {
            get => _selectedTouchSoundStatus;
            set
            {
                if (_selectedTouchSoundStatus != value)
                {
                    _selectedTouchSoundStatus = value;
                    OnPropertyChanged(nameof(SelectedTouchSoundStatus));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        
        /// <summary>
        /// Stored as given; this setter does not clamp the value to BrightnessMin or BrightnessMax.
        /// </summary>
        private int _selectedBrightness;
        public int SelectedBrightness
        {
            get => _selectedBrightness;
            set
            {
                if (_selectedBrightness != value)
                {
                    _selectedBrightness = value;
                    OnPropertyChanged(nameof(SelectedBrightness));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    // CurrentLevelText is derived from this value, so the view must be told to
                    // re-read it.
                    OnPropertyChanged(nameof(CurrentLevelText));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Set from ProfilePreferences in InitializeProperties. This setter only updates the label
        /// and does not affect HasAnyChanges or the Ok command.
        /// </summary>
        private int _brightnessMin;
        public int BrightnessMin
        {
            get => _brightnessMin;
            set
            {
                if (_brightnessMin != value)
                {
                    _brightnessMin = value;
                    OnPropertyChanged(nameof(BrightnessMin));
                    OnPropertyChanged(nameof(LevelMinText));
                }
            }
        }

        /// <summary>
        /// CurrentLevelText also shows the maximum, so it is notified along with LevelMaxText.
        /// </summary>
        private int _brightnessMax;
        public int BrightnessMax
        {
            get => _brightnessMax;
            set
            {
                if (_brightnessMax != value)
                {
                    _brightnessMax = value;
                    OnPropertyChanged(nameof(BrightnessMax));
                    OnPropertyChanged(nameof(LevelMaxText));
                    OnPropertyChanged(nameof(CurrentLevelText));
                }
            }
        }

        /// <summary>
        /// Only the expand command toggles this value, and InitializeProperties does not reset it,
        /// so the expanded state carries over between Show calls.
        /// </summary>
        private bool _preferencesContainerIsExpanded;
        public bool PreferencesContainerIsExpanded
        {
            get => _preferencesContainerIsExpanded;
            set
            {
                if (_preferencesContainerIsExpanded != value)
                {
                    _preferencesContainerIsExpanded = value;
                    OnPropertyChanged(nameof(PreferencesContainerIsExpanded));
                }
            }
        }

        /// <summary>
        /// True when the name or description has non-whitespace text, or when any selected
        /// preference, converted back to its domain value, differs from the defaults. For example,
        /// moving only the brightness away from its default makes this true. Evaluation stops at
        /// the first check that returns true.
        /// </summary>
        public bool HasAnyChanges => 
            NameHasChanged() ||
            DescriptionHasChanged() ||
            LanguageHasChanged() ||
            ScreenLayoutHasChanged() ||
            DateFormatHasChanged() ||
            AlarmHasChanged() ||
            TimeFormatHasChanged() ||
            TouchSoundHasChanged() ||
            BrightnessHasChanged();

		/// <summary>
		/// Commands are created lazily on first access and then reused.
		/// </summary>
		private ICommand _close;
        public ICommand Close => _close ?? (_close = new RelayCommand(CloseDialog));

        private IRelayCommand _Ok;
        /// <summary>
        /// Typed as IRelayCommand so the setters can call NotifyCanExecuteChanged on it.
        /// </summary>
        public IRelayCommand Ok => _Ok ?? (_Ok = new RelayCommand(AddNewProfile, OkCanExecute));

        private ICommand expandPreferencesContainer;
        public ICommand ExpandPreferencesContainer => expandPreferencesContainer ?? (expandPreferencesContainer = new RelayCommand(ExpandPreferencesContainerMethod));

        private ICommand _import;
        public ICommand Import => _import ?? (_import = new RelayCommand(ImportProfile));

        private void Subscribe()
        {
            // The event may be raised off the UI thread, so closing goes through the dispatcher.
            eventAggregator.Subscribe<DeviceLostConnectionEvent>((e) => CloseDialogFromNonUIThread());
        }

        /// <summary>
        /// The device is stored before the fields are reset and the popup opens. The resetting
        /// setters fire their notifications, and Ok ends up disabled because Name is empty.
        /// </summary>
        public void Show(Device device)
        {
            currentDevice = device;
            InitializeProperties();
            userInteraction.ShowPopup(this);
        }

        /// <summary>
        /// Goes through the dispatcher, so callers on any thread can use it.
        /// </summary>
        public void Hide()
        {
            CloseDialogFromNonUIThread();
        }

        private void InitializeProperties()
        {
            // Empty rather than null, so NameHasChanged is false and Ok starts disabled.
            Name = string.Empty;
            Description = string.Empty;
            SelectedLanguage = LanguageViewModelProvider.ToResourceString(defaultPreferences.Language);
            SelectedScreenLayout = ProfilePreferencesDetailProvider.ToResourceString(defaultPreferences.ScreenLayout);
            SelectedDateFormat = DateFormatProvider.ToResourceString(defaultPreferences.DateFormat);
            SelectedAlarmStatus = ProfilePreferencesDetailProvider.ToAlarmStatusResourceString(defaultPreferences.Alarm);
            SelectedTimeFormat = TimeFormatProvider.ToResourceString(defaultPreferences.TimeFormat);
            SelectedTouchSoundStatus = ProfilePreferencesDetailProvider.ToTouchSoundStatusResourceString(defaultPreferences.TouchSound);
            SelectedBrightness = defaultPreferences.Brightness;
            // The bounds come from static members of ProfilePreferences, not from the default
            // preferences instance.
            BrightnessMin = ProfilePreferences.BrightnessMin;
            BrightnessMax = ProfilePreferences.BrightnessMax;
        }

        /// <summary>
        /// Here "changed" means non-blank: a name of only spaces counts as unchanged and keeps Ok
        /// disabled.
        /// </summary>
        private bool NameHasChanged()
        {
            return !string.IsNullOrWhiteSpace(Name);
        }

        private bool DescriptionHasChanged()
        {
            return !string.IsNullOrWhiteSpace(Description);
        }

        /// <summary>
        /// Converts the displayed language back to a Language before comparing, because the
        /// selection holds a view model rather than the domain value.
        /// </summary>
        private bool LanguageHasChanged()
        {
            var selectedLanguage= LanguageViewModelProvider.GetLanguageFrom(SelectedLanguage);
            return selectedLanguage != defaultPreferences.Language;
        }

        private bool ScreenLayoutHasChanged()
        {
            var screenLayout = ProfilePreferencesDetailProvider.GetScreenLayoutFrom(SelectedScreenLayout);
            return screenLayout != defaultPreferences.ScreenLayout;
        }

        private bool DateFormatHasChanged()
        {
            var dateFormat = DateFormatProvider.GetDateFormatFrom(SelectedDateFormat);
            return dateFormat != defaultPreferences.DateFormat;
        }

        private bool AlarmHasChanged()
        {
            var alarm = ProfilePreferencesDetailProvider.GetAlarmStatusFrom(SelectedAlarmStatus);
            return alarm != defaultPreferences.Alarm;
        }

        private bool TimeFormatHasChanged()
        {
            var timeFormat = TimeFormatProvider.GetTimeFormatFrom(SelectedTimeFormat);
            return timeFormat != defaultPreferences.TimeFormat;
        }

        private bool TouchSoundHasChanged()
        {
            var touchSound = ProfilePreferencesDetailProvider.GetTouchSoundStatusFrom(SelectedTouchSoundStatus);
            return touchSound != defaultPreferences.TouchSound;
        }

        private bool BrightnessHasChanged()
        {
            return SelectedBrightness != defaultPreferences.Brightness;
        }

        /// <summary>
        /// Description and preferences play no part here; a non-blank name alone enables Ok.
        /// </summary>
        private bool OkCanExecute()
        {
            return NameHasChanged();
        }

        /// <summary>
        /// The save runs on a separate thread so the UI thread stays free to show the waiting
        /// dialog.
        /// </summary>
        private void AddNewProfile()
        {
            Log.Debug("Starting to add profile...");
            var thread = new Thread(TryAddNewProfile);
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// On success the order is: close the waiting dialog, close this dialog, show the success
        /// message, then publish the event with the saved profile. Unlike a failed import, a failed
        /// save also closes the dialog. Domain exceptions are shown as they are, and any other
        /// exception is replaced by a generic localized message.
        /// </summary>
        private void TryAddNewProfile()
        {
            try
            {
                Log.Debug($"Trying to add new profile");
                var profile = GetProfile();
                // Uses the device stored by Show.
                profileService.Save(profile, currentDevice);
                Log.Debug($"Profile added successfully");
                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                PublishProfileAddedEvent(profile);
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred when saving profile info", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred when saving profile info", ex.Message);
                Log.Critical(ex, true);
                // Only the localized save-error text reaches the user; the original exception is
                // written to the log just above.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingProfile));
                CloseDialogFromNonUIThread();
            }
        }

        /// <summary>
        /// Marshals CloseDialog onto the UI thread through the dispatcher. The worker threads, the
        /// connection-lost handler and Hide all close the dialog this way.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        /// <summary>
        /// Name and Description are already trimmed by their setters, so the profile gets values of
        /// at most 24 and 250 characters.
        /// </summary>
        private Profile GetProfile()
        {
            return new Profile(Name, Description)
            {
                Preferences = GetFilledPreferences(),
            };
        }

        /// <summary>
        /// Each displayed string is converted back to its domain value. The constructor takes its
        /// arguments in the order language, dateFormat, timeFormat, screenLayout, alarm,
        /// touchSound, brightness, which differs from the order of the locals above.
        /// </summary>
        private ProfilePreferences GetFilledPreferences()
        {
            Language language = LanguageViewModelProvider.GetLanguageFrom(SelectedLanguage);
            ScreenLayout screenLayout = ProfilePreferencesDetailProvider.GetScreenLayoutFrom(SelectedScreenLayout);
            DateFormat dateFormat = DateFormatProvider.GetDateFormatFrom(SelectedDateFormat);
            bool alarm = ProfilePreferencesDetailProvider.GetAlarmStatusFrom(SelectedAlarmStatus);
            var timeFormat = TimeFormatProvider.GetTimeFormatFrom(SelectedTimeFormat);
            var touchSound = ProfilePreferencesDetailProvider.GetTouchSoundStatusFrom(SelectedTouchSoundStatus);
            
            return new ProfilePreferences(language, dateFormat, timeFormat, screenLayout, alarm, touchSound, SelectedBrightness);
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ProfileAdded);
        }

        private void PublishProfileAddedEvent(Profile profile)
        {
            eventAggregator.Publish(new ProfileAddedEvent(profile));
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps a localized text in a plain Exception so ShowErrorMessageDialog displays that text
        /// instead of the details of the original failure.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message) =>
            new Exception(message);
        
        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        /// <summary>
        /// Uses the "if opened" call, so it can be called even when no waiting dialog is showing.
        /// </summary>
        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// For example, "abcdef" with a maximum of 4 becomes "abcd", and a 4-character input is
        /// returned unchanged.
        /// </summary>
        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            // If there is no input or the input's length is not greater than input max length
            // just return the original input (could be null or empty)
            if (input != null && input.Length > maxInputLength)
            {
                return input.Substring(0, maxInputLength);
            }

            return input;
        }

        private void ExpandPreferencesContainerMethod()
        {
            // Each call flips the current state, so one command both opens and collapses the
            // section.
            PreferencesContainerIsExpanded = !PreferencesContainerIsExpanded;
        }

        private void ImportProfile()
        {
            // The Maybe has no value when the user cancels the file dialog, and in that case only
            // a log line is written.
            var maybeImportProfileFile = GetImportProfileFile();
            if (maybeImportProfileFile.HasValue)
            {
                Log.Debug($"Importing profile from {maybeImportProfileFile.Value}...");
                ImportProfileAsync(maybeImportProfileFile.Value);
            }
            else
            {
                Log.Debug("Import profile has been canceled...");
            }
        }

        private Maybe<string> GetImportProfileFile()
        {
            // Opens at the context's default location and filters the list to the context's single
            // file extension.
            return openFileDialog.OpenFileDialog(
                Resources.SelectProfileImportFile,
                Resources.ProfileFile,
                importExportProfileContext.DefaultFileLocation,
                [importExportProfileContext.FileExtension]);
        }

        /// <summary>
        /// Despite its name, this starts a dedicated Thread rather than a task, then shows the
        /// waiting dialog from the calling thread.
        /// </summary>
        private void ImportProfileAsync(string filePath)
        {
            Log.Debug($"Starting to import profile from {filePath}...");
            var thread = new Thread(() => TryToImportProfile(filePath));
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// On success the dialog closes. On failure it stays open, unlike a failed save, so the
        /// user can pick another file or fill the form by hand. Domain exceptions are shown as they
        /// are, and any other exception is replaced by a localized import-error message.
        /// </summary>
        private void TryToImportProfile(string filePath)
        {
            try
            {
                Log.Debug($"Trying to import profile...");
                string importedProfileName;
                // The service reports the name of the imported profile through the out parameter,
                // and that name is what the published event carries.
                importService.Import(filePath, currentDevice, out importedProfileName);
                Log.Debug($"Profile imported successfully.");
                CloseWaiting();
                // Here the success message comes before the dialog closes, the reverse of the
                // order used when saving.
                ShowImportProfileSuccessMessage();
                CloseDialogFromNonUIThread();
                PublishProfileImportedEvent(importedProfileName);
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred when importing a profile", ex.Message);
                userInteraction.ShowErrorMessageDialog(ex);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("An error occurred when importing a profile", ex.Message);
                userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnImportProfile));
            }
        }

        private void ShowImportProfileSuccessMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ProfileImportedSuccessfully);
        }

        private void PublishProfileImportedEvent(string importedProfileName)
        {
            // Subscribers receive only the imported profile's name, not a Profile object as with
            // ProfileAddedEvent.
            eventAggregator.Publish(new ProfileImportedEvent(importedProfileName));
        }
    }
}
