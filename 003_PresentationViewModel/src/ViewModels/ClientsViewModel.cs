/*
 * Holds the observable list of client view models for the clients screen. Load fills the list from
 * the client service, and added, edited and deleted client events from the event aggregator keep
 * it in step afterward. Selecting a client updates a starred contact caption and publishes a
 * client-selected event carrying the domain Client. The Add command only opens the new-client
 * dialog, and the new client joins the list when its added event arrives. Load must run before any
 * of those events, because the handlers use Clients, which stays null until then.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Presentation.ViewModel.ViewModels.Common;
using Common.Logging;
using Presentation.ViewModel.Events;

namespace Presentation.ViewModel.ViewModels
{
    public class ClientsViewModel : ViewModel
    {
        private readonly IClientService clientService;
        private readonly INewClientDialog newClientDialog;
        private readonly IEditClientDialog editClientDialog;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;

        public ClientsViewModel(IClientService clientService, 
                                INewClientDialog newClientDialog, 
                                IEditClientDialog editClientDialog, 
                                IUserInteraction userInteraction,
                                IEventAggregator eventAggregator) 
        {
            this.clientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.newClientDialog = newClientDialog ?? throw new ArgumentNullException(nameof(newClientDialog));
            this.editClientDialog = editClientDialog ?? throw new ArgumentNullException(nameof(editClientDialog));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            Subscribe();
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<ClientAddedEvent>(OnClientAdded);
            eventAggregator.Subscribe<ClientEditedEvent>(OnClientEdited);
            eventAggregator.Subscribe<ClientDeletedEvent>(OnClientDeleted);
        }

        private string _selectedClientContact;
        private ObservableCollection<ClientViewModel> _clients;
        private ClientViewModel _selectedClient;

        public string ClientText => Languages.Resources.Client;
        public string AddText => Languages.Resources.Add;

        public string SelectedClientContact
        {
            get => _selectedClientContact;
            set
            {
                _selectedClientContact = value;
                OnPropertyChanged(nameof(SelectedClientContact));
            }
        }

        public ObservableCollection<ClientViewModel> Clients
        {
            get
            {
                return _clients;
            }
            set
            {
                // This compares references, so assigning a new collection always notifies, even
                // when its items match the old ones.
                if (Clients != value)
                {
                    _clients = value;
                    OnPropertyChanged(nameof(Clients));
                }
            }
        }

        public ClientViewModel SelectedClient
        {
            get
            {
                return _selectedClient;
            }
            set
            {
                if (_selectedClient != value)
                {
                    _selectedClient = value;
                    OnPropertyChanged(nameof(SelectedClient));
                    // Deselecting with null clears the caption; otherwise a contact of X yields "
                    // * X".
                    SelectedClientContact = _selectedClient != null ? " * " + _selectedClient.Contact : "";
                    // The event is also published on deselection, and then it carries a null
                    // Client.
                    eventAggregator.Publish(new ClientSelectedEvent(SelectedClient?.Client));
                }
            }
        }

        private IRelayCommand _add;
        public IRelayCommand Add
        {
            get
            {
                return _add ??= new RelayCommand(AddClient);
            }
        }

        private void AddClient()
        {
            newClientDialog.Show();
        }

        public void Load()
        {
            TryLoadClients();
        }

        private void TryLoadClients()
        {
            try
            {
                LoadClients();
            }
            catch (DomainException domainException)
            {
                // Domain exceptions are shown with their own message. This catch must come before
                // the general one, because the language rejects a general catch placed ahead of a
                // more specific one.
                Log.Critical("Domain Error occurred on loading clients", domainException.Message);
                ShowExceptionOnDialog(domainException);
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred on loading clients", ex.Message);
                // Any other failure is logged with its message, but the user only sees the
                // localized loading-error text.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnLoadingClients));
            }
        }

        private void LoadClients()
        {
            // ToArray builds every view model before Clients is touched, so a failure in the
            // service leaves the previous collection in place. The whole list is then swapped in
            // one assignment that raises a single Clients change.
            var clients = clientService.GetAll()
                                        .Select(client => new ClientViewModel(client, editClientDialog))
                                        .ToArray();
            Clients = new ObservableCollection<ClientViewModel>(clients);
        }

        private void OnClientAdded(ClientAddedEvent e)
        {
            if (e.Client != null)
            {
                var clientViewModelToAdd = new ClientViewModel(e.Client, editClientDialog);
                // The view model is built on the calling thread, and only the collection change is
                // passed to DispatcherInvoke.
                userInteraction.DispatcherInvoke(() =>
                {
                    Clients.Add(clientViewModelToAdd);
                });
            }
        }

        private void OnClientEdited(ClientEditedEvent e)
        {
            if (e.Client != null)
            {
                // Single throws unless exactly one entry matches e.Client by Client.Equals.
                // Reassigning Client refreshes that row's Contact and CompanyName in place instead
                // of replacing the row.
                var clientViewModelToEdit = Clients.Single(p => p.Client.Equals(e.Client));
                clientViewModelToEdit.Client = e.Client;
            }
        }

        private void OnClientDeleted(ClientDeletedEvent e)
        {
            if (e.Client != null)
            {
                // The match is found before dispatching, so a missing or duplicate client throws
                // here on the calling thread rather than inside the dispatched action.
                var clientViewModelToRemove = Clients.Single(p => p.Client.Equals(e.Client));
                userInteraction.DispatcherInvoke(() =>
                {
                    Clients.Remove(clientViewModelToRemove);
                });
            }
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            // Wraps a plain message so ShowErrorMessageDialog can display it like any other
            // exception.
            return new Exception(message);
        }
    }
}
