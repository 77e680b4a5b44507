/*
 * Backs a page that lists the profiles of the current device and shows the measures of the chosen
 * profile in an edit container. A DeviceSelectionEvent only records the device and marks the data
 * stale. The load itself runs on a new thread the next time the page is shown, or when the reload
 * command runs. Loading clears the list on the dispatcher, fetches profiles from the profile
 * service, wraps each one in a ProfileViewModel and publishes the new collection on the
 * dispatcher, with a waiting dialog open meanwhile. Add, edit, delete and import events update the
 * list without a full reload, and switching between two selected profiles needs the user's
 * confirmation.
 */
using Common;
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Application.Services.Fuses;
using Domain.Exceptions;
using Domain.Models.SingleTests;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class ProfilesViewModel : PageViewModel
    {
        private readonly IProfileService profileService;
        private readonly IFuseService fuseService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IAddProfileDialog addProfileDialog;
        private readonly IEditProfileDialog editProfileDialog;
        private readonly IEditMeasuresProfileViewModel editMeasuresProfileViewModel;
        private readonly ViewModelInfo myDevicesMenuViewModelInfo;

        /// <summary>
        /// Set to true at construction and on each device selection, and cleared only after a
        /// successful load, so a failed load is retried the next time the page is shown.
        /// </summary>
        private bool shouldReloadDataOnShown;
        /// <summary>
        /// Stays null until a DeviceSelectionEvent with IsSelected arrives; each service call and
        /// each ProfileViewModel built here takes the value current at that moment.
        /// </summary>
        private Device currentDevice;

        public ProfilesViewModel(
            string title, 
            string description, 
            string iconFileName,
            IProfileService profileService,
            IFuseService fuseService,
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator,
            IAddProfileDialog addProfileDialog,
            IEditProfileDialog editProfileDialog,
            IEditMeasuresProfileViewModel editMeasuresProfileViewModel,
            ViewModelInfo myDevicesMenuViewModelInfo)
            : base(title, description, iconFileName)
        {
            // A null dependency throws before any event subscription is made.
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.addProfileDialog = addProfileDialog ?? throw new ArgumentNullException(nameof(addProfileDialog));
            this.editProfileDialog = editProfileDialog ?? throw new ArgumentNullException(nameof(editProfileDialog));
            this.editMeasuresProfileViewModel = editMeasuresProfileViewModel ?? throw new ArgumentNullException(nameof(editMeasuresProfileViewModel));
            this.myDevicesMenuViewModelInfo = myDevicesMenuViewModelInfo ?? throw new ArgumentNullException(nameof(myDevicesMenuViewModelInfo));

            // Subscribing here means events are handled from construction on, even while the page
            // is hidden.
            Subscribe();
            
            shouldReloadDataOnShown = true;
        }

        public string ReloadIcon
        {
            get
            {
                return "pack://application:,,,/Themes/Icons/refresh-clockwise_lightgrey.svg";
            }
        }

        public string ReloadProfilesText
        {
            get
            {
                return Resources.ReloadProfiles;
            }
        }

        public override bool IsShown
        {
            get
            {
                return base.IsShown;
            }
            set
            {
                // The base value is set first so IsShown reads the new state; only a change to
                // shown can trigger a load, and only while the data is marked stale.
                base.IsShown = value;

                if (IsShown)
                {
                    ReloadDataIfRequired();
                }
            }
        }

        public string AddProfileText 
        { 
            get
            {
                return Resources.AddProfile;
            }
        }

        public ObservableCollection<ProfileViewModel> Profiles
        {
            get { return _profiles; }
            set
            {
                // Reference comparison: assigning the same collection raises nothing, while a new
                // collection with the same profiles does.
                if (!(_profiles == value))
                {
                    _profiles = value;
                    OnPropertyChanged(nameof(Profiles));
                }
            }
        }
        private ObservableCollection<ProfileViewModel> _profiles;

        public ProfileViewModel SelectedProfile
        {
            get 
            {
                return _selectedProfile;
            }
            set
            {
                // The same instance is ignored. Any other value, null included, goes through
                // ModifySelectedProfile, and the notification is raised as soon as that returns,
                // whether or not the confirmation has changed the field by then.
                if (!(_selectedProfile == value))
                {
                    ModifySelectedProfile(value);

                    OnPropertyChanged(nameof(SelectedProfile));
                }
            }
        }
        private ProfileViewModel _selectedProfile;

        private void ModifySelectedProfile(ProfileViewModel newProfile)
        {
            // A change from or to nothing needs no confirmation, for example the first pick after
            // a reload or the reset to null in ResetProfilesUI. Only a switch between two non-null
            // profiles asks the user.
            if (_selectedProfile == null || newProfile == null)
            {
                _selectedProfile = newProfile;

                ShowMeasuresOfSelectedProfile();
            }
            else
            {
                ConfirmSelectedProfileModification(newProfile);
            }
        }

        private void ConfirmSelectedProfileModification(ProfileViewModel newProfile)
        {
            Log.Trace("Confirming modify selected profile");

            // _selectedProfile stays unchanged until this callback receives the user's answer.
            userInteraction.Confirm(Resources.Confirmation, Resources.ConfirmModifySelectedProfileMessage,
            (result) =>
            {
                ModificationIfRequired(result, newProfile);
            });
        }

        private void ModificationIfRequired(bool confirmed, ProfileViewModel newProfile)
        {
            if (confirmed)
            {
                Log.Trace("Modification of selected profile confirmed");

                // The IsSelected flags on both view models are updated by hand so the list
                // highlight matches the field.
                _selectedProfile.IsSelected = false;
                newProfile.IsSelected = true;
                _selectedProfile = newProfile;

                ShowMeasuresOfSelectedProfile();
            }
            else
            {
                Log.Trace("Modification of selected profile canceled for profile");

                // On cancel the flags are restored: the old profile stays highlighted and its
                // measures remain shown.
                newProfile.IsSelected = false;
                _selectedProfile.IsSelected = true;
            }
        }

        public IEditMeasuresProfileViewModel EditProfileContainer
        {
            get
            {
                return editMeasuresProfileViewModel;
            }
        }

        public ICommand AddNewProfile
        {
            get
            {
                if (_addNewProfile == null)
                {
                    // Created lazily on first read and reused afterwards.
                    _addNewProfile = new RelayCommand(() => AddNewProfileMethod());
                }
                return _addNewProfile;
            }
        }
        private ICommand _addNewProfile;
        public ICommand ReloadProfiles
        {
            get
            {
                if (_reloadProfiles == null)
                {
                    // Unlike the load triggered by showing the page, this path keeps the current
                    // selection and single test and stays on the page if loading fails.
                    _reloadProfiles = new RelayCommand(() => ReloadProfilesMethodAsync());
                }
                return _reloadProfiles;
            }
        }

        private ICommand _reloadProfiles;

        private void ReloadDataIfRequired()
        {
            if (shouldReloadDataOnShown)
            {
                ReloadData();
            }
        }

        private void ReloadData()
        {
            // true: a failure during this load sends the user back to the devices menu.
            ReloadProfilesAsync(true);
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceSelectionEvent>(OnSelectedDeviceChangedEvent);
            eventAggregator.Subscribe<ProfileAddedEvent>(OnProfileAddedEvent);
            eventAggregator.Subscribe<ProfileEditedEvent>(OnProfileEditedEvent);
            eventAggregator.Subscribe<ProfileDeletedEvent>(OnProfileDeletedEvent);
            eventAggregator.Subscribe<ProfileImportedEvent>(OnProfileImportedEvent);
        }

        private void OnSelectedDeviceChangedEvent(DeviceSelectionEvent e)
        {
            // Deselection events are ignored, so currentDevice keeps the last selected device.
            if(e.IsSelected)
            {
                currentDevice = e.Device;

                shouldReloadDataOnShown = true;
            }
        }

        private void OnProfileAddedEvent(ProfileAddedEvent e)
        {
            // The view model is built on the event's thread, and only the list change and
            // selection run on the dispatcher; setting SelectedProfile there asks for confirmation
            // if another profile is already selected.
            ProfileViewModel newProfileViewModel = new ProfileViewModel(currentDevice, e.Profile, editProfileDialog, fuseService, userInteraction);

            userInteraction.DispatcherInvoke(() =>
            {
                Profiles.Add(newProfileViewModel);

                SelectedProfile = newProfileViewModel;
            });
        }

        private void OnProfileEditedEvent(ProfileEditedEvent e)
        {
            // Single throws unless exactly one entry matches under Profile.Equals; that entry then
            // takes the event's instance.
            ProfileViewModel profileViewModelToEdit = Profiles.Single(p => p.Profile.Equals(e.Profile));

            profileViewModelToEdit.Profile = e.Profile;
        }

        private void OnProfileDeletedEvent(ProfileDeletedEvent e)
        {
            // The lookup runs on the event's thread, while the removal runs on the dispatcher.
            ProfileViewModel profileViewModelToRemove = Profiles.Single(p => p.Profile.Equals(e.Profile));

            userInteraction.DispatcherInvoke(() =>
            {
                Profiles.Remove(profileViewModelToRemove);
            });
        }

        private void OnProfileImportedEvent(ProfileImportedEvent e)
        {
            // Reloads on the importing thread, so the imported profile is in the list before it
            // is looked up below.
            ReloadProfilesMethod();

            // Matching is by name, and First takes the earliest of several profiles with the same
            // name; when none match, the selection stays as the reload left it.
            if (Profiles.Any(p => p.Profile.Name.Equals(e.ImportedProfileName)))
            {
                SelectedProfile = Profiles.First(p => p.Profile.Name.Equals(e.ImportedProfileName));
            }
        }

        private void ReloadProfilesAsync(bool shouldReturnToDeviceMenuOnError)
        {
            Log.Debug("Starting to reload profiles...");

            // The load runs on a new thread while ShowWaiting opens the dialog on the calling
            // thread; TryLoadProfiles closes it both on success and on failure.
            Thread thread = new Thread(() => TryLoadProfiles(shouldReturnToDeviceMenuOnError));

            thread.Start();

            ShowWaiting();
        }

        private void TryLoadProfiles(bool shouldReturnToDeviceMenuOnError)
        {
            try
            {
                Log.Debug("Try to load profiles");

                // The list and selection are cleared and both dialogs hidden before fetching, so a
                // failed load leaves an empty list.
                ResetProfilesUI();

                IEnumerable<Profile> profiles = GetProfiles();

                SetProfiles(profiles);

                Log.Debug("Profiles loaded successfully");

                shouldReloadDataOnShown = false;

                CloseWaiting();
            }
            catch(DomainException ex)
            {
                CloseWaiting();

                Log.Critical("Domain Error occurred on loading profiles", ex.Message);

                ShowExceptionOnDialog(ex);

                if (shouldReturnToDeviceMenuOnError)
                {
                    ReturnToMyDevicesMenu();
                }
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical("Error occurred on loading profiles", ex.ToString());

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingProfiles));

                if (shouldReturnToDeviceMenuOnError)
                {
                    ReturnToMyDevicesMenu();
                }
            }
        }

        private void ResetProfilesUI()
        {
            userInteraction.DispatcherInvoke(() =>
            {
                Profiles = new ObservableCollection<ProfileViewModel>();

                SelectedProfile = null;

                addProfileDialog.Hide();
                editProfileDialog.Hide();
            });
        }

        private IEnumerable<Profile> GetProfiles()
        {
            return profileService.GetAll(currentDevice);
        }

        private void SetProfiles(IEnumerable<Profile> profiles)
        {
            // Select is lazy: the view models are created when the collection constructor
            // enumerates them, which happens inside the dispatcher call.
            IEnumerable<ProfileViewModel> profileViewModels = profiles.Select(profile =>
            {
                return new ProfileViewModel(currentDevice, profile, editProfileDialog, fuseService, userInteraction);
            });

            userInteraction.DispatcherInvoke(() =>
            {
                Profiles = new ObservableCollection<ProfileViewModel>(profileViewModels);
            });
        }

        private void AddNewProfileMethod()
        {
            addProfileDialog.Show(currentDevice);
        }

        private void ShowMeasuresOfSelectedProfile()
        {
            if(SelectedProfile is not null)
            {
                // A profile opened through selection always starts at the ContinuitySocket single
                // test.
                editMeasuresProfileViewModel.Show(currentDevice, SelectedProfile, SingleTestType.ContinuitySocket);
            }
            else
            {
                editMeasuresProfileViewModel.Hide();
            }
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            // Carries only the localized message, so the details of the failure reach the log but
            // not the dialog.
            return new Exception(message);
        }

        private void ReturnToMyDevicesMenu()
        {
            // Runs on the loading thread and leaves this page by publishing a menu change.
            eventAggregator.Publish(new MenuChangedEvent(myDevicesMenuViewModelInfo));
        }

        private void ReloadProfilesMethodAsync()
        {
            Log.Debug("Starting to reload profiles...");

            Thread thread = new Thread(ReloadProfilesMethod);

            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs on a worker thread for the reload command and on the event's thread for imports.
        /// The selection and single test are captured first because TryLoadProfiles clears them.
        /// </summary>
        private void ReloadProfilesMethod()
        {
            ProfileViewModel? selectedProfile = SelectedProfile;

            Maybe<SingleTestType> selectedSingleTest = editMeasuresProfileViewModel.GetSelectedSingleTest();

            // false: a failure shows the error but stays on this page.
            TryLoadProfiles(false);

            userInteraction.DispatcherInvoke(() =>
            {
                // The old selection is matched against the fresh list by Profile.Equals. For
                // example, if that profile no longer exists, nothing is selected and the measures
                // container stays hidden, as ResetProfilesUI left it.
                if (selectedProfile is not null && Profiles.Any(p => p.Profile.Equals(selectedProfile.Profile)))
                {
                    // Writes the backing field directly instead of the setter. The setter would go
                    // through ModifySelectedProfile, which shows the ContinuitySocket test and
                    // discards the captured single test.
                    _selectedProfile = Profiles.Single(p => p.Profile.Equals(selectedProfile.Profile));
                    _selectedProfile.IsSelected = true;

                    OnPropertyChanged(nameof(SelectedProfile));
                    
                    // Falls back to ContinuitySocket when the container reported no selected
                    // single test.
                    if (selectedSingleTest.HasValue)
                    {
                        editMeasuresProfileViewModel.Show(currentDevice, SelectedProfile, selectedSingleTest.Value);
                    }
                    else
                    {
                        editMeasuresProfileViewModel.Show(currentDevice, SelectedProfile, SingleTestType.ContinuitySocket);
                    }
                }
            });
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }
    }
}
