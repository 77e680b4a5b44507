/*
 * Middle level of the instruction-result tree: it wraps a second-level result and builds one
 * third-level view model per sub-instruction when constructed.
 */
using Domain.Models.History.VisualInspections;
using System.Collections.ObjectModel;

namespace Presentation.ViewModel.ViewModels
{
    public class SecondLevelInstructionResultViewModel : InstructionResultViewModel
    {
        #region Constructor
        public SecondLevelInstructionResultViewModel(SecondLevelInstructionResult instructionResult) : base(instructionResult.Status, instructionResult.Name)
        {
            var subInstructionsResults = instructionResult.SubInstructions;
            SubInstructions = new ObservableCollection<ThirdLevelInstructionResultViewModel>(
                subInstructionsResults.Select(instruction => new ThirdLevelInstructionResultViewModel(instruction)));
        }
        #endregion

        #region Properties       
        public ObservableCollection<ThirdLevelInstructionResultViewModel> SubInstructions { get; }
        /// <summary>
        /// True only when at least one third-level child was built from the domain result.
        /// </summary>
        public override bool HasSubInstructions => SubInstructions.Any();
        #endregion
    }
}
