/*
 * Wraps one domain Client for display, exposing its contact, a company name that falls back to a
 * localized placeholder, and an Edit command that passes the wrapped Client to the edit-client
 * dialog. Assigning Client is the only path that refreshes the displayed fields, so an edited
 * record reaches the view by replacing the Client.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models;

namespace Presentation.ViewModel.ViewModels
{
    public class ClientViewModel : ViewModel
    {
        private readonly IEditClientDialog editClientDialog;
        private Client _client;
        private string _contact;
        private string _companyName;

        public string EditIcon => GetIcon("boxicons_edit.svg");
        public string EditTooltip => Languages.Resources.EditClient;

        public ClientViewModel(Client client, IEditClientDialog editClientDialog)
        {
            Client = client;
            this.editClientDialog = editClientDialog;
        }

        public Client Client
        {
            get { return _client; }
            // There is no equality check here, so assigning the same instance still raises the
            // change and re-reads Contact and CompanyName. A null value throws in
            // UpdateProperties.
            set 
            {
                _client = value;
                OnPropertyChanged(nameof(Client));
                UpdateProperties();
            }
        }

        private void UpdateProperties()
        {
            Contact = Client.Contact;
            // Null and empty company names both show the localized undefined-company text.
            CompanyName = string.IsNullOrEmpty(Client.CompanyName) ? Languages.Resources.UndefinedCompany : Client.CompanyName;
        }

        public string Contact
        {
            get => _contact;
            set
            {
                if (_contact != value)
                {
                    _contact = value;
                    OnPropertyChanged(nameof(Contact));
                }
            }
        }

        public string CompanyName
        {
            get => _companyName;
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged(nameof(CompanyName));
                }
            }
        }

        private IRelayCommand _edit;
        public IRelayCommand Edit
        {
            get
            {
                // Created on first access and reused on every later access.
                return _edit ??= new RelayCommand(EditClient);
            }
        }

        private void EditClient()
        {
            editClientDialog.Show(Client);
        }
    }
}
