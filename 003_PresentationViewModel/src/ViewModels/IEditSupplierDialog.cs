/*
 * Shows a dialog for editing an existing supplier.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IEditSupplierDialog
{
    void Show(Supplier supplier);
}
