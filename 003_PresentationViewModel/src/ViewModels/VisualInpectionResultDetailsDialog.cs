/*
 * Popup for a visual-inspection result's instruction tree: a caller hands it a result view model
 * through IVisualInpectionResultDetailsDialog, it builds the first-level view models (each
 * building the lower levels) and then asks IUserInteraction to show it; the Close command runs the
 * base dialog's CloseDialog.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models.History.VisualInspections;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Collections.ObjectModel;

namespace Presentation.ViewModel.ViewModels
{
    public class VisualInpectionResultDetailsDialog : DialogViewModel, IVisualInpectionResultDetailsDialog
    {
        #region Constructor
        public VisualInpectionResultDetailsDialog(IUserInteraction userInteraction) : base()
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        }
        #endregion

        private IUserInteraction userInteraction;

        #region Properties
        public VisualInpectionResultViewModel MeasureResult { get; private set; }
        public ObservableCollection<FirstLevelInstructionResultViewModel> InstructionsResults { get; private set; }

        /// <summary>
        /// Explicit interface implementation, so Show can only be called through
        /// IVisualInpectionResultDetailsDialog.
        /// </summary>
        void IVisualInpectionResultDetailsDialog.Show(VisualInpectionResultViewModel measureResult)
        {
            MeasureResult = measureResult;

            // Both properties are set before ShowPopup and raise no change notification, so the
            // popup reads them when it is shown; each call builds a fresh tree.
            InstructionsResults = new ObservableCollection<FirstLevelInstructionResultViewModel>
                (measureResult.VisualInspectionResult.InstructionsResults.Select(
                    instruction => new FirstLevelInstructionResultViewModel(instruction)));

            userInteraction.ShowPopup(this);
        }

        public string IconBack { get { return GetIcon("back.png"); } }
        public string BackText { get { return Resources.Close; } }
        #endregion

        #region Private properties     

        /// <summary>
        /// Close Command
        /// </summary>
        private IRelayCommand _close;
        public IRelayCommand Close
        {
            get
            {
                // Created lazily on first access and cached.
                _close ??= new RelayCommand(CloseDialog);
                return _close;
            }
        }
        #endregion
    }
}
