/*
 * A dialog view model that shows the end-user license agreement. Its explicit Show first loads the
 * agreement stream for the current UI culture's language, which raises a property change for bound
 * views, and then hands itself to the user-interaction service as a popup. The Close command runs
 * the base dialog's close routine.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services.SoftwareSettings;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Globalization;

namespace Presentation.ViewModel.ViewModels;

public class SoftwareInformationViewModelDialog : DialogViewModel, ISoftwareInformationDialog
{
    private readonly IUserInteraction userInteraction;
    private readonly IEndUserLicenseAgreementProvider endUserLicenseAgreementProvider;

    private Stream _licenseAgreementStream;
    public IRelayCommand _close;

    public SoftwareInformationViewModelDialog(IUserInteraction userInteraction, IEndUserLicenseAgreementProvider endUserLicenseAgreementProvider)
    {
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.endUserLicenseAgreementProvider = endUserLicenseAgreementProvider ?? throw new ArgumentNullException(nameof(endUserLicenseAgreementProvider));
    }

    #region Services

    public string CloseText => Resources.Close;

    public string SoftwareInformationTitle => Resources.EndUserLicenseAgreement;
    public string SoftwareInformationIcon => ViewModel.GetIcon("license_323743.svg");
    /// <summary>
    /// Raises a change notification only when a different stream instance is assigned, so assigning
    /// the same stream again notifies nothing.
    /// </summary>
    public Stream LicenseAgreementStream
    {
        get { return _licenseAgreementStream; }

        set
        {
            if (_licenseAgreementStream != value)
            {
                _licenseAgreementStream = value;
                OnPropertyChanged(nameof(LicenseAgreementStream));
            }
        }
    }

    #endregion Services

    #region ICommands

    public IRelayCommand Close
    {
        get
        {
            // Created on first read and reused afterwards, so bindings always get the same command
            // instance.
            _close ??= new RelayCommand(CloseDialog);

            return _close;
        }
    }

    #endregion ICommands

    void ISoftwareInformationDialog.Show()
    {
        Initialize();

        userInteraction.ShowPopup(this);
    }

    private void Initialize()
    {
        // Only the two-letter code is passed, for example "fr" for fr-CA, so regional variants of
        // one language get the same agreement.
        LicenseAgreementStream = endUserLicenseAgreementProvider.GetLicenseAgreementBy(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
    }
}
