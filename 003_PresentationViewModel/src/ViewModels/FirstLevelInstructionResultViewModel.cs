/*
 * Wraps a first-level instruction result for display and turns each of its sub-instructions into a
 * second-level view model, which builds its own third-level children, so the whole result tree is
 * built at construction.
 */
using Domain.Models.History.VisualInspections;
using System.Collections.ObjectModel;

namespace Presentation.ViewModel.ViewModels
{
    public class FirstLevelInstructionResultViewModel : InstructionResultViewModel
    {
        #region Constructor
        public FirstLevelInstructionResultViewModel(FirstLevelInstructionResult instructionResult) : base(instructionResult.Status, instructionResult.Name)
        {
            var subInstructionsResults = instructionResult.SubInstructions;
            // The collection takes the projected items once and does not follow later changes to
            // the domain list.
            SubInstructions = new ObservableCollection<SecondLevelInstructionResultViewModel>(
                subInstructionsResults.Select(instruction => new SecondLevelInstructionResultViewModel(instruction)));
        }
        #endregion

        #region Properties       
        public ObservableCollection<SecondLevelInstructionResultViewModel> SubInstructions { get; }
        /// <summary>
        /// True only when at least one second-level child was built from the domain result.
        /// </summary>
        public override bool HasSubInstructions => SubInstructions.Any();

        #endregion
    }
}
