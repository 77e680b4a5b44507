/*
 * Leaf level of the instruction-result tree: it keeps the domain ThirdLevelInstructionResult and
 * always reports that it has no children.
 */
using Domain.Models.History.VisualInspections;

namespace Presentation.ViewModel.ViewModels
{
    public class ThirdLevelInstructionResultViewModel : InstructionResultViewModel
    {
        #region Constructor
        public ThirdLevelInstructionResultViewModel(ThirdLevelInstructionResult instructionResult) : base(instructionResult.Status, instructionResult.Name)
        {
            // Kept so bindings can reach fields of the domain result beyond the status and name
            // the base stores.
            InstructionResult = instructionResult;
        }
        #endregion

        #region Properties       
        public ThirdLevelInstructionResult InstructionResult { get; }
        public override bool HasSubInstructions => false;
        #endregion
    }
}
