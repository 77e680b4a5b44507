/*
 * A settings dialog view model that lets the user pick an interface language and then apply it.
 * Show fills the language list from the static provider and preselects the entry matching the
 * language service's current code, or else the first. It fetches that entry's warning and action
 * messages before opening the popup. Later selection changes only refresh those messages through
 * the indication provider; the language service changes only when the apply command runs. Failures
 * while loading or applying are logged as critical and shown in an error dialog instead of being
 * thrown.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services.SoftwareSettings;
using Domain.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using static Common.Logging.Log;

namespace Presentation.ViewModel.ViewModels;

public class SoftwareSettingsViewModelDialog : DialogViewModel, ISoftwareSettingsDialog
{
    private readonly ILanguageSelectionIndecationProvider languageSelectionIndecationProvider;
    private readonly ILanguageService languageService;
    private readonly IUserInteraction userInteraction;

    private LanguageViewModel _selectedLanguage;
    private LanguageSelectionIndecations _selectedLanguageIndecation;

    private IRelayCommand _applyChangeLanguage;
    private IRelayCommand _close;

    public SoftwareSettingsViewModelDialog(ILanguageSelectionIndecationProvider languageSelectionIndecationProvider, ILanguageService languageService, IUserInteraction userInteraction)
    {
        this.languageSelectionIndecationProvider = languageSelectionIndecationProvider ?? throw new ArgumentNullException(nameof(languageSelectionIndecationProvider));
        this.languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
    }

    #region Services

    public string SoftwareSettingsTitle => Resources.SoftwareSettings;

    public string SettingsIcon => ViewModel.GetIcon("settingsgear_323743.svg");

    public string LanguageTitle => Resources.Language;

    public string LanguageIcon => ViewModel.GetIcon("language_565D6D.svg");

    public string WarningIcon => ViewModel.GetIcon("circleinfo_565D6D.svg");

    public string BackText => Resources.Back;

    public string IconBack => ViewModel.GetIcon("back.png");

    public IEnumerable<LanguageViewModel> Languages { get; private set; }

    /// <summary>
    /// Expects a non-null language, because its code is read right away to refresh the indication;
    /// the change notification is raised before that refresh.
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
                SetLanguageSelectionIndecation(_selectedLanguage.LanguageCode);
            }
        }
    }

    public LanguageSelectionIndecations LanguageSelectionIndecation
    {
        get { return _selectedLanguageIndecation; }

        set
        {
            // Records compare by value, so a new indication holding the same two messages raises
            // no notification.
            if (_selectedLanguageIndecation != value)
            {
                _selectedLanguageIndecation = value;
                OnPropertyChanged(nameof(LanguageSelectionIndecation));
            }
        }
    }

    #endregion Services

    #region ICommands

    public IRelayCommand ApplyChangeLanguage
    {
        get
        {
            // Built on first read and reused, like Close below.
            _applyChangeLanguage ??= new RelayCommand(ChangeLanguage);

            return _applyChangeLanguage;
        }
    }

    public IRelayCommand Close
    {
        get
        {
            _close ??= new RelayCommand(CloseDialog);

            return _close;
        }
    }

    #endregion ICommands

    /// <summary>
    /// Initialization runs before the popup opens, so the list, selection and messages are in place
    /// when the view binds to them.
    /// </summary>
    void ISoftwareSettingsDialog.Show()
    {
        Initialize();

        userInteraction.ShowPopup(this);
    }

    private void Initialize()
    {
        InitializeLanguage();
    }

    private void InitializeLanguage()
    {
        try
        {
            Languages = LanguageViewModelProvider.GetLanguages();

            var currentLanguageCode = languageService.GetCurrentLanguageCode();
            // If the stored code is "de" and no entry has that code, the first entry is selected.
            // SingleOrDefault throws when two entries share the code, and First throws on an empty
            // list. Either exception reaches the general handler below.
            SelectedLanguage = Languages.SingleOrDefault(x => x.LanguageCode == currentLanguageCode) ?? Languages.First();
            // The setter above skips the indication when the selection did not change, so it is
            // set here explicitly for the selected language, which is the fallback one when the
            // stored code matched none.
            SetLanguageSelectionIndecation(SelectedLanguage.LanguageCode);
        }
        catch (DomainException domainException)
        {
            Critical("Domain exception while initializing language settings");
            Critical(domainException);
            // Domain exceptions are shown with their own message.
            userInteraction.ShowErrorMessageDialog(domainException);
        }
        catch (Exception exception)
        {
            Critical("An error occurred while initializing language settings");
            Critical(exception);
            // Any other exception is replaced by a localized generic message, so its internal text
            // is only logged.
            userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnInitializingLanguage));
        }
    }

    private void SetLanguageSelectionIndecation(string currentLanguageCode)
    {
        LanguageSelectionIndecation = languageSelectionIndecationProvider.GetLanguageSelectionIndecation(currentLanguageCode);
    }

    private void ChangeLanguage()
    {
        try
        {
            Debug("Changing language");

            // Only this command applies the choice; picking a language in the list does not. If
            // initialization failed and nothing is selected, the resulting exception is caught by
            // the general handler.
            languageService.SetLanguage(SelectedLanguage.LanguageCode);
        }
        catch (DomainException domainException)
        {
            Critical("Domain exception while changing language");
            Critical(domainException);
            userInteraction.ShowErrorMessageDialog(domainException);
        }
        catch (Exception exception)
        {
            Critical(exception);
            Critical("An error occurred while changing language", exception.Message);
            userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnChangingLanguage));
        }
    }

    /// <summary>
    /// Wraps the localized text in a plain exception so it can go to the same error-dialog call as
    /// domain exceptions.
    /// </summary>
    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }
}
