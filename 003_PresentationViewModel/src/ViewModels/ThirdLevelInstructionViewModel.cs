/*
 * Leaf of the instruction tree: it has no children, deletes itself from its second-level parent,
 * and converts back to a ThirdLevelInstruction from its committed name.
 */
using Domain.Models.VisualInspections;
using System;
using Presentation.ViewModel.Events;

namespace Presentation.ViewModel.ViewModels
{
    public class ThirdLevelInstructionViewModel: BaseInstructionViewModel
    {
        public ThirdLevelInstructionViewModel(ThirdLevelInstruction thirdLevelInstruction, SecondLevelInstructionViewModel parent, IEventAggregator eventAggregator) : base(thirdLevelInstruction.Name, eventAggregator)
        { 
            this.Parent = parent;
        }
        public SecondLevelInstructionViewModel Parent { get; private set; }

        protected override void AddNewSubInstructionMethod()
        {
            // A leaf cannot have children, so the AddNewSubInstruction command throws if it is run
            // on a third-level node.
            throw new NotSupportedException();
        }

        protected override void DeleteInstructionMethod()
        {
            Parent.SubInstructions.Remove(this);
        }

        internal ThirdLevelInstruction GetInstruction()
        {
            // Uses the committed Name, so text still being edited is not included.
            return new ThirdLevelInstruction(Name);
        }
    }
}
