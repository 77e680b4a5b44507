/*
 * Wraps one supplier for display and editing. Assigning the supplier raises a change and copies
 * its name and company name into bindable properties, with a placeholder text when the company
 * name is empty. The Edit command opens the edit dialog on the current supplier.
 */
using CommunityToolkit.Mvvm.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class SupplierViewModel : ViewModel
    {
        private readonly IEditSupplierDialog editSupplierDialog;
        private Domain.Models.Supplier _supplier = default!;
        private string _name = default!;
        private string _companyName = default!;
        private IRelayCommand _edit = default!;

        public SupplierViewModel(Domain.Models.Supplier supplier, IEditSupplierDialog editSupplierDialog)
        {
            this.editSupplierDialog = editSupplierDialog ?? throw new ArgumentNullException(nameof(editSupplierDialog));
            // Assigning through the property setter fills Name and CompanyName straight away.
            Supplier = supplier ?? throw new ArgumentNullException(nameof(supplier));
        }

        public Domain.Models.Supplier Supplier
        {
            get => _supplier;
            set
            {
                // There is no equality check: assigning the same supplier again still raises a
                // change and refreshes Name and CompanyName.
                _supplier = value;
                OnPropertyChanged();
                UpdateProperties();
            }
        }

        private void UpdateProperties()
        {
            Name = Supplier.Name;
            // A null or empty company name is shown as Resources.UndefinedCompany.
            CompanyName = string.IsNullOrEmpty(Supplier.CompanyName) ? Languages.Resources.UndefinedCompany : Supplier.CompanyName;
        }

        public string EditIcon => GetIcon("boxicons_edit.svg");

        public string EditTooltip => Languages.Resources.EditSupplier;

        public string Name
        {
            get => _name;

            set
            {
                // Raises a change only when the text differs, so a refresh with the same values
                // raises nothing.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public IRelayCommand Edit => _edit ??= new RelayCommand(EditSupplier);

        private void EditSupplier()
        {
            editSupplierDialog.Show(Supplier);
        }
    }
}
