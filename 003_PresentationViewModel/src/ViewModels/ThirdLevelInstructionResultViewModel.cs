using Domain.Models.History.VisualInspections;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Leaf level of the instruction tree; it never has children.
    /// </summary>
    public class ThirdLevelInstructionResultViewModel : InstructionResultViewModel
    {
        #region Properties       
        public ThirdLevelInstructionResult InstructionResult { get; }
        public override bool HasSubInstructions => false;
        #endregion
    }
}
