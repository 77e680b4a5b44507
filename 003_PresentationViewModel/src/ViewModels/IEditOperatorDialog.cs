/*
 * Shows a dialog for editing an operator; the @ prefix lets the keyword operator serve as the
 * parameter name.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;
public interface IEditOperatorDialog
{
    void Show(Operator @operator);
}
