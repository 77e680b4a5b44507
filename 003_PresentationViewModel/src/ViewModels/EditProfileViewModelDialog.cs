/*
 * Shows one profile's name, description and device preferences in an editable dialog and saves,
 * deletes or exports that profile. Show must be called first. It records the device, takes a
 * snapshot of the profile's initial values, copies them into the bound properties and opens the
 * popup. Each bound setter raises change notifications and re-queries the OK command. OK is
 * enabled only when the name has non-whitespace text and at least one field differs from the
 * snapshot. Save, delete and export each run on a new thread behind a waiting dialog, then report
 * the outcome through the user-interaction service. A lost device connection closes the dialog.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.Profiles.SharedTypes;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.ViewModels.Common;
using System.Globalization;
using System.Threading;
using System.Windows.Input;

using Resources = Presentation.ViewModel.Languages.Resources;

namespace Presentation.ViewModel.ViewModels
{
    public class EditProfileViewModelDialog : DialogViewModel, IEditProfileDialog
    {
        private readonly IProfileService profileService;
        private readonly IImportExportProfileContext importExportProfileContext;
        private readonly ISaveFileDialog saveFileDialog;
        private readonly IExportService<Profile> exportService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Assigned by Show. Used as the target device for save, delete and export, and its Alias
        /// appears in the suggested export file name.
        /// </summary>
        private Device currentDevice;

        /// <summary>
        /// The profile passed to Show. UpdateCurrentProfile writes the edited values into it only
        /// when saving, and RestoreInitialValues writes the snapshot back if that save throws.
        /// </summary>
        private Profile currentProfile;
        /// <summary>
        /// Snapshot taken by SetInitialValues. Every *HasChanged method compares the bound value
        /// against these fields. GetFilledPreferences builds a new ProfilePreferences instead of
        /// modifying the stored one, so initialPreferences keeps the shown values.
        /// </summary>
        private string initialName;
        private string initialDescription;
        private ProfilePreferences initialPreferences;

        /// <summary>
        /// Every dependency is required, and a null throws ArgumentNullException. The device-lost
        /// subscription is made here, so it is active for the instance's whole lifetime, before and
        /// after Show.
        /// </summary>
        public EditProfileViewModelDialog(
            IProfileService profileService,
            IImportExportProfileContext importExportProfileContext,
            ISaveFileDialog saveFileDialog,
            IExportService<Profile> exportService,
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator)
        {
            this.profileService = profileService ??
                throw new ArgumentNullException(nameof(profileService));
            this.importExportProfileContext = importExportProfileContext ??
                throw new ArgumentNullException(nameof(importExportProfileContext));
            this.saveFileDialog = saveFileDialog ??
                throw new ArgumentNullException(nameof(saveFileDialog));
            this.exportService = exportService ??
                throw new ArgumentNullException(nameof(exportService));
            this.userInteraction = userInteraction ??
                throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ??
                throw new ArgumentNullException(nameof(eventAggregator));

            Subscribe();
        }

        public string Title => Resources.ProfileDetails;
        public string ProfileNameChangedMarkText => Resources.ProfileNameChangedMark;

        #region Asserts

        #region Icons

        public string Icon => "pack://application:,,,/Themes/Icons/edit_grey.png";
        public string IconBack => "pack://application:,,,/Themes/Icons/back.png";
        public string IconOK => "pack://application:,,,/Themes/Icons/check_brown.png";
        public string IconLanguage => "pack://application:,,,/Themes/Icons/language_lightgrey.png";
        public string IconScreenLayout => "pack://application:,,,/Themes/Icons/bullet-list_lightgrey.png";
        public string IconDateFormat => "pack://application:,,,/Themes/Icons/calendar_lightgrey.png";
        public string IconAlarm => "pack://application:,,,/Themes/Icons/bell_lightgrey.png";
        public string IconTimeFormat => "pack://application:,,,/Themes/Icons/clock_lightgrey.png";
        public string IconSound => "pack://application:,,,/Themes/Icons/volume-up_lightgrey.png";
        public string IconBrightness => "pack://application:,,,/Themes/Icons/sun_lightgrey.png";
        public string IconExport => "pack://application:,,,/Themes/Icons/upload_565D6D.svg";

        #endregion


        public string OKText => Resources.OK;
        public string BackText => Resources.Back;
        public string IgnoreText => Resources.Ignore;
        public string NameText => Resources.Name;
        public string DescriptionText => Resources.Description;
        public string ExportProfileText => Resources.Export;
        public string DeleteThisProfileText => Resources.DeleteThisProfile;
        public string PreferencesText => Resources.Preferences;
        public string DeviceLanguageText => Resources.DeviceLanguage;
        public string MeasurementDisplayText => Resources.MeasurementDisplay;
        public string DateFormatText => Resources.DateFormat;
        public string TimeFormatText => Resources.TimeFormat;
        public string EndOfMeasurementBeepText => Resources.EndOfMeasurementBeep;
        public string TouchScreenSoundText => Resources.TouchScreenSound;
        public string ScreenBrightnessText => Resources.ScreenBrightness;
        #endregion

        #region BrightnessResourceStrings

        /// <summary>
        /// The level labels combine the localized word with numbers. For example,
        /// SelectedBrightness 3 and BrightnessMax 10 give the word followed by "3/10". These labels
        /// are computed, so the SelectedBrightness, BrightnessMin and BrightnessMax setters raise
        /// their notifications explicitly.
        /// </summary>
        public string LevelMinText => $"{Resources.Level} {BrightnessMin}";
        public string LevelMaxText => $"{Resources.Level} {BrightnessMax}";
        public string CurrentLevelText => $"{Resources.Level} {SelectedBrightness}/{BrightnessMax}";

        #endregion

        #region Properties

        #region ComboBoxesItemSources

        /// <summary>
        /// The provider is called again on every read, so a binding gets a fresh sequence each time
        /// it asks.
        /// </summary>
        public IEnumerable<LanguageViewModel> Languages =>
            LanguageViewModelProvider.GetLanguages();

        public IEnumerable<string> ScreenLayouts =>
            ProfilePreferencesDetailProvider.GetScreenLayouts();

        public IEnumerable<string> DateFormats =>
            DateFormatProvider.GetDateFormats();

        public IEnumerable<string> AlarmStatus =>
            ProfilePreferencesDetailProvider.GetAlarmStatus();

        public IEnumerable<string> TimeFormats =>
            TimeFormatProvider.GetTimeFormats();

        public IEnumerable<string> TouchSoundStatus =>
            ProfilePreferencesDetailProvider.GetTouchSoundStatus();

        #endregion

        #region BindedProperties

        private string _name;
        /// <summary>
        /// The equality check uses the incoming value, but the stored value is truncated to
        /// Profile.NameMaxLength. For example, with a limit of 5, "Profiles" is stored as "Profi".
        /// Only this setter raises HasNameChanged. NotifyCanExecuteChanged makes the OK button call
        /// OkCanExecute again.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = TrimInputToMaxLength(value, Profile.NameMaxLength);
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(HasNameChanged));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Truncated to Profile.DescriptionMaxLength in the same way as Name. A description change
        /// affects HasAnyChanges, but the name-empty rule does not apply to it.
        /// </summary>
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = TrimInputToMaxLength(value, Profile.DescriptionMaxLength);
                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private LanguageViewModel _selectedLanguage;
        /// <summary>
        /// Holds the item chosen from Languages. LanguageHasChanged maps it back to a domain
        /// language value before comparing it with the snapshot.
        /// </summary>
        public LanguageViewModel SelectedLanguage
        {
            get { return _selectedLanguage; }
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
        /// <summary>
        /// Holds a display string from ScreenLayouts. ScreenLayoutHasChanged and
        /// GetFilledPreferences convert it back to a screen layout value.
        /// </summary>
        public string SelectedScreenLayout
        {
            get { return _selectedScreenLayout; }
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
        /// <summary>
        /// Holds a display string from DateFormats. DateFormatProvider.GetDateFormatFrom converts
        /// it back when the change is checked and when saving.
        /// </summary>
        public string SelectedDateFormat
        {
            get { return _selectedDateFormat; }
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
        /// <summary>
        /// Holds a display string from AlarmStatus. It is converted back with GetAlarmStatusFrom
        /// for both the change check and the save.
        /// </summary>
        public string SelectedAlarmStatus
        {
            get { return _selectedAlarmStatus; }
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
        /// <summary>
        /// Holds a display string from TimeFormats. It is converted back with
        /// TimeFormatProvider.GetTimeFormatFrom when compared and saved.
        /// </summary>
        public string SelectedTimeFormat
        {
            get { return _selectedTimeFormat; }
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
        /// <summary>
        /// Holds a display string from TouchSoundStatus. It is converted back with
        /// GetTouchSoundStatusFrom when compared and saved.
        /// </summary>
        public string SelectedTouchSoundStatus
        {
            get { return _selectedTouchSoundStatus; }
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

        private int _selectedBrightness;
        /// <summary>
        /// A plain number compared directly with the snapshot. It also raises CurrentLevelText
        /// because that label shows the current level.
        /// </summary>
        public int SelectedBrightness
        {
            get { return _selectedBrightness; }
            set
            {
                if (_selectedBrightness != value)
                {
                    _selectedBrightness = value;
                    OnPropertyChanged(nameof(SelectedBrightness));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    OnPropertyChanged(nameof(CurrentLevelText));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        private int _brightnessMin;
        /// <summary>
        /// Takes part in neither change tracking nor the OK state. InitializeProperties sets it
        /// from the ProfilePreferences.BrightnessMin constant.
        /// </summary>
        public int BrightnessMin
        {
            get { return _brightnessMin; }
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

        private int _brightnessMax;
        /// <summary>
        /// Set from ProfilePreferences.BrightnessMax. It refreshes both labels that show the
        /// maximum but does not touch the OK command.
        /// </summary>
        public int BrightnessMax
        {
            get { return _brightnessMax; }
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

        private bool _preferencesContainerIsExpanded;
        /// <summary>
        /// View state only. It is toggled by ExpandPreferencesContainer and is not part of
        /// HasAnyChanges.
        /// </summary>
        public bool PreferencesContainerIsExpanded
        {
            get { return _preferencesContainerIsExpanded; }
            set
            {
                if (_preferencesContainerIsExpanded != value)
                {
                    _preferencesContainerIsExpanded = value;
                    OnPropertyChanged(nameof(PreferencesContainerIsExpanded));
                }
            }
        }

        #endregion

        /// <summary>
        /// Kept separate from HasAnyChanges, and only the Name setter raises its notification.
        /// </summary>
        public bool HasNameChanged => NameHasChanged();
        /// <summary>
        /// Computed on every read from nine comparisons against the snapshot. The || operator stops
        /// at the first field that differs.
        /// </summary>
        public bool HasAnyChanges =>
            NameHasChanged()
            || DescriptionHasChanged()
            || LanguageHasChanged()
            || ScreenLayoutHasChanged()
            || DateFormatHasChanged()
            || AlarmHasChanged()
            || TimeFormatHasChanged()
            || TouchSoundHasChanged()
            || BrightnessHasChanged();

        #region Commands

        private ICommand _close;
        /// <summary>
        /// CloseDialog comes from DialogViewModel. Like the other commands, it is created on first
        /// read and cached, so bindings always get the same instance.
        /// </summary>
        public ICommand Close
        {
            get
            {
                return _close == null ?
                    _close = new RelayCommand(CloseDialog) :
                    _close;
            }
        }

        private IRelayCommand _Ok;
        /// <summary>
        /// Typed as IRelayCommand so the setters can call NotifyCanExecuteChanged. The first read
        /// may come from a setter during InitializeProperties, which creates the command then with
        /// OkCanExecute as its guard.
        /// </summary>
        public IRelayCommand Ok
        {
            get
            {
                return _Ok == null ?
                    _Ok = new RelayCommand(EditProfile, OkCanExecute) :
                    _Ok;
            }
        }

        private ICommand _delete;
        /// <summary>
        /// Opens a confirmation first. The delete itself happens only in the confirmation callback.
        /// </summary>
        public ICommand Delete
        {
            get
            {
                return _delete == null ?
                    _delete = new RelayCommand(ConfirmDelete) :
                    _delete;
            }
        }

        private ICommand _export;
        /// <summary>
        /// Opens the save-file dialog on execution. Cancelling it exports nothing.
        /// </summary>
        public ICommand Export
        {
            get
            {
                return _export == null ?
                    _export = new RelayCommand(ExportProfile) :
                    _export;
            }
        }

        private ICommand expandPreferencesContainer;
        public ICommand ExpandPreferencesContainer
        {
            get
            {
                return expandPreferencesContainer == null ?
                    expandPreferencesContainer = new RelayCommand(ExpandPreferencesContainerMethod) :
                    expandPreferencesContainer;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Routes the close through the dispatcher, so the event can be published from any thread.
        /// </summary>
        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ =>
            {
                CloseDialogFromNonUIThread();
            });
        }

        /// <summary>
        /// The order matters. The snapshot is taken before the properties are filled, so each
        /// setter's HasAnyChanges check compares against this profile and not a previously shown
        /// one. The popup opens only after the bound values are in place.
        /// </summary>
        public void Show(Device device, Profile profile)
        {
            currentDevice = device;
            SetInitialValues(profile);
            InitializeProperties();
            userInteraction.ShowPopup(this);
        }
        /// <summary>
        /// Uses the dispatcher path, so Hide can be called off the UI thread.
        /// </summary>
        public void Hide() => CloseDialogFromNonUIThread();

        /// <summary>
        /// Stores the profile and copies its name, description and preferences reference for the
        /// later change comparisons and for restoring after a failed save.
        /// </summary>
        private void SetInitialValues(Profile profile)
        {
            currentProfile = profile;
            initialName = profile.Name;
            initialDescription = profile.Description;
            initialPreferences = profile.Preferences;
        }
        /// <summary>
        /// Each assignment goes through its setter, so notifications fire and OK is re-queried. A
        /// setter skips its work when the value equals what an earlier Show left behind. Brightness
        /// bounds are set last, and both refresh CurrentLevelText.
        /// </summary>
        private void InitializeProperties()
        {
            Name = currentProfile.Name;
            Description = currentProfile.Description;
            SelectedLanguage = LanguageViewModelProvider.ToResourceString(
                currentProfile.Preferences.Language);
            SelectedScreenLayout = ProfilePreferencesDetailProvider.ToResourceString(
                currentProfile.Preferences.ScreenLayout);
            SelectedDateFormat = DateFormatProvider.ToResourceString(
                currentProfile.Preferences.DateFormat);
            SelectedAlarmStatus = ProfilePreferencesDetailProvider.ToAlarmStatusResourceString(
                currentProfile.Preferences.Alarm);
            SelectedTimeFormat = TimeFormatProvider.ToResourceString(
                currentProfile.Preferences.TimeFormat);
            SelectedTouchSoundStatus = ProfilePreferencesDetailProvider.ToTouchSoundStatusResourceString(
                currentProfile.Preferences.TouchSound);

            SelectedBrightness = currentProfile.Preferences.Brightness;
            BrightnessMin = ProfilePreferences.BrightnessMin;
            BrightnessMax = ProfilePreferences.BrightnessMax;
        }

        /// <summary>
        /// Null, empty or whitespace-only names keep OK disabled even when other fields changed.
        /// </summary>
        private bool NameIsNotEmpty() => !string.IsNullOrWhiteSpace(Name);
        /// <summary>
        /// Ordinal string inequality is used, so a change of letter case alone, such as "abc" to
        /// "Abc", counts as a change.
        /// </summary>
        private bool NameHasChanged() => Name != initialName;
        private bool DescriptionHasChanged() => Description != initialDescription;
        /// <summary>
        /// Compares domain values, not display text, so a selection that maps back to the original
        /// language counts as unchanged.
        /// </summary>
        private bool LanguageHasChanged()
        {
            return LanguageViewModelProvider.GetLanguageFrom(SelectedLanguage) != initialPreferences.Language;
        }

        private bool ScreenLayoutHasChanged()
        {
            return ProfilePreferencesDetailProvider.GetScreenLayoutFrom(SelectedScreenLayout) != initialPreferences.ScreenLayout;
        }

        private bool DateFormatHasChanged()
        {
            return DateFormatProvider.GetDateFormatFrom(SelectedDateFormat) != initialPreferences.DateFormat;
        }

        private bool AlarmHasChanged()
        {
            return ProfilePreferencesDetailProvider.GetAlarmStatusFrom(SelectedAlarmStatus) != initialPreferences.Alarm;
        }

        private bool TimeFormatHasChanged()
        {
            return TimeFormatProvider.GetTimeFormatFrom(SelectedTimeFormat) != initialPreferences.TimeFormat;
        }

        private bool TouchSoundHasChanged()
        {
            return ProfilePreferencesDetailProvider.GetTouchSoundStatusFrom(SelectedTouchSoundStatus) != initialPreferences.TouchSound;
        }

        /// <summary>
        /// Direct integer comparison. Moving the slider away and back to the original level leaves
        /// this false.
        /// </summary>
        private bool BrightnessHasChanged() => SelectedBrightness != initialPreferences.Brightness;

        /// <summary>
        /// Both conditions are required. An untouched profile, or one whose name was cleared,
        /// cannot be submitted.
        /// </summary>
        private bool OkCanExecute()
        {
            return NameIsNotEmpty() && HasAnyChanges;
        }

        /// <summary>
        /// The save runs on a new thread, and the waiting dialog is shown from the calling thread
        /// after the thread starts.
        /// </summary>
        private void EditProfile()
        {
            Log.Debug($"Starting to edit profile {currentProfile.Name}...");
            Thread editProfile = new(TryEditProfile);
            editProfile.Start();
            ShowWaiting();
        }

        /// <summary>
        /// On success, the order is: close the waiting dialog, close this dialog, show the success
        /// message, then publish the edited event with the updated profile. On either failure, the
        /// profile's fields are reset to the snapshot so the unsaved edits do not stay on
        /// currentProfile. Domain exceptions are shown as they are. Any other exception is logged
        /// in full but shown only as a generic localized message.
        /// </summary>
        private void TryEditProfile()
        {
            try
            {
                Log.Debug($"Trying to edit profile {currentProfile.Name}");
                UpdateCurrentProfile();
                profileService.Save(currentProfile, currentDevice);
                Log.Debug($"Profile edited successfully");

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                PublishProfileEditedEvent(currentProfile);
            }
            catch (DomainException ex)
            {
                RestoreInitialValues();
                CloseWaiting();
                Log.Critical("Domain error occurred when editing profile info", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                RestoreInitialValues();
                CloseWaiting();
                Log.Critical("Error occurred when editing profile info", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnEditingProfile));
                CloseDialogFromNonUIThread();
            }
        }
        /// <summary>
        /// DispatcherInvoke runs CloseDialog through the UI dispatcher, which the background save,
        /// delete and device-lost paths need.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }
        /// <summary>
        /// Preferences is replaced as a whole with a new object, and the name and description are
        /// copied from the bound properties.
        /// </summary>
        private void UpdateCurrentProfile()
        {
            currentProfile.Name = Name;
            currentProfile.Description = Description;
            currentProfile.Preferences = GetFilledPreferences();
        }
        /// <summary>
        /// Maps each display string back to its domain value and passes the brightness through
        /// unchanged. The constructor order is language, date format, time format, screen layout,
        /// alarm, touch sound, brightness, and it must match ProfilePreferences.
        /// </summary>
        private ProfilePreferences GetFilledPreferences()
        {
            var language = LanguageViewModelProvider.GetLanguageFrom(SelectedLanguage);
            var screenLayout = ProfilePreferencesDetailProvider.GetScreenLayoutFrom(SelectedScreenLayout);
            var format = DateFormatProvider.GetDateFormatFrom(SelectedDateFormat);
            var alarmStatus = ProfilePreferencesDetailProvider.GetAlarmStatusFrom(SelectedAlarmStatus);
            var timeFormat = TimeFormatProvider.GetTimeFormatFrom(SelectedTimeFormat);
            var touchSoundStatus = ProfilePreferencesDetailProvider.GetTouchSoundStatusFrom(SelectedTouchSoundStatus);

            return new ProfilePreferences(language, format, timeFormat, screenLayout, alarmStatus, touchSoundStatus, SelectedBrightness);
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ProfileEdited);
        }
        private void PublishProfileEditedEvent(Profile profile)
        {
            eventAggregator.Publish(new ProfileEditedEvent(profile));
        }

        /// <summary>
        /// Puts back the snapshot captured by SetInitialValues, including the original preferences
        /// reference.
        /// </summary>
        private void RestoreInitialValues()
        {
            currentProfile.Name = initialName;
            currentProfile.Description = initialDescription;
            currentProfile.Preferences = initialPreferences;
        }

        /// <summary>
        /// Confirm reports the user's answer through the DeleteIfRequired callback instead of
        /// returning it.
        /// </summary>
        private void ConfirmDelete()
        {
            Log.Debug($"Confirming delete for profile '{currentProfile.Name}'");
            userInteraction.Confirm(
                Resources.ConfirmDelete,
                Resources.ConfirmDeleteProfileMessage,
                DeleteIfRequired);
        }
        /// <summary>
        /// Only a true answer deletes. A false answer is just logged, and the dialog stays open.
        /// </summary>
        private void DeleteIfRequired(bool confirmed)
        {
            if (confirmed)
            {
                Log.Debug($"Delete confirmed for profile '{currentProfile.Name}'");
                DeleteProfile();
                return;
            }
            Log.Debug($"Delete canceled for profile '{currentProfile.Name}'");
        }

        /// <summary>
        /// Starts the delete on a new thread, then shows the waiting dialog from the calling
        /// thread.
        /// </summary>
        private void DeleteProfile()
        {
            Log.Debug($"Starting to delete profile '{currentProfile.Name}'...");
            Thread deleteProfile = new(TryDeleteProfile);
            deleteProfile.Start();
            ShowWaiting();
        }
        /// <summary>
        /// No restore step is needed here because deleting does not modify currentProfile. Success
        /// closes both dialogs, reports, and publishes the deleted event. Failures close this
        /// dialog after showing the error.
        /// </summary>
        private void TryDeleteProfile()
        {
            try
            {
                Log.Debug($"Trying to delete profile {currentProfile.Name}");
                profileService.Delete(currentProfile, currentDevice);
                Log.Debug($"Profile deleted successfully");

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowDeleteSucceedMessage();
                PublishProfileDeletedEvent(currentProfile);
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred on delete profile", ex.Message);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on delete profile", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingProfile));
                CloseDialogFromNonUIThread();
            }
        }
        private void ShowDeleteSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ProfileDeleted);
        }
        private void PublishProfileDeletedEvent(Profile profile)
        {
            eventAggregator.Publish(new ProfileDeletedEvent(profile));
        }

        /// <summary>
        /// Shows the given exception's message in the error dialog, on the same user-interaction
        /// service that all three operations use.
        /// </summary>
        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps localized text in a plain Exception so the error dialog shows that text instead of
        /// the original exception's message.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }
        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// Null passes through unchanged because a lifted comparison with null is false. With a
        /// limit of 3, "abcdef" becomes "abc". The length is counted in UTF-16 code units.
        /// </summary>
        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            if (input?.Length > maxInputLength)
            {
                return input.Substring(0, maxInputLength);
            }

            return input;
        }

        /// <summary>
        /// Flips the current state, so repeated executions alternate between expanded and
        /// collapsed.
        /// </summary>
        private void ExpandPreferencesContainerMethod()
        {
            PreferencesContainerIsExpanded = !PreferencesContainerIsExpanded;
        }

        /// <summary>
        /// An empty Maybe means the user closed the save-file dialog without choosing a path.
        /// </summary>
        private void ExportProfile()
        {
            Maybe<string> destinationFilePath = GetExportProfileDestinationFilePath();
            if (destinationFilePath.HasValue)
            {
                Log.Debug($"Exporting profile to {destinationFilePath.Value}...");
                ExportProfileAsync(destinationFilePath.Value);
            }
            else
            {
                Log.Debug("Export profile has been canceled...");
            }
        }
        /// <summary>
        /// The settings carry the title, the starting folder and suggested name, the filter
        /// description, and a single allowed extension taken from the import/export context.
        /// </summary>
        private Maybe<string> GetExportProfileDestinationFilePath()
        {
            var defaultFileName = GetExportFileName();
            var defaultExtension = importExportProfileContext.FileExtension;
            SaveFileSettings settings = new SaveFileSettings(
                Resources.SelectPathToExportProfile,
                importExportProfileContext.DefaultFileLocation,
                defaultFileName,
                Resources.ProfileFile,
                new[] { defaultExtension }
            );
            return saveFileDialog.SaveFileDialog(settings);
        }
        /// <summary>
        /// Produces the localized profile word, a culture-formatted timestamp from
        /// ToLocalizedTimeStamp, and the device alias in parentheses.
        /// </summary>
        private string GetExportFileName()
        {
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            string timestamp = DateTime.Now.ToLocalizedTimeStamp(cultureInfo);
            return $"{Resources.Profile} {timestamp} ({currentDevice.Alias})";
        }
        /// <summary>
        /// The export runs on a new thread that captures the chosen path. The waiting dialog is
        /// shown after the thread starts.
        /// </summary>
        private void ExportProfileAsync(string destinationPath)
        {
            Log.Debug($"Starting to export profile to {destinationPath}...");
            Thread exportProfile = new(() =>
            {
                TryToExportProfile(destinationPath);
            });
            exportProfile.Start();
            ShowWaiting();
        }
        /// <summary>
        /// Exports currentProfile as it is stored, so edits still pending in the bound properties
        /// are not included. The dialog stays open afterwards and no event is published. Non-domain
        /// errors are shown with a generic localized message.
        /// </summary>
        private void TryToExportProfile(string destinationPath)
        {
            try
            {
                Log.Debug($"Trying to export profile...");
                exportService.Export(currentProfile, currentDevice, destinationPath);
                Log.Debug("Profile exported successfully.");
                CloseWaiting();
                ShowExportProfileSuccessMessage();
            }
            catch (DomainException domainException)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred when exporting a profile", domainException.Message);
                userInteraction.ShowErrorMessageDialog(domainException);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("An error occurred when exporting a profile", ex.Message);
                userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnExportProfile));
            }
        }
        /// <summary>
        /// Success message only. Unlike save and delete, a successful export does not close the
        /// edit dialog.
        /// </summary>
        private void ShowExportProfileSuccessMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ProfileExportedSuccessfully);
        }
    }
}
