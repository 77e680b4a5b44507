/*
 * Wraps a top-level FirstLevelInstruction, building one SecondLevelInstructionViewModel per child.
 * Adding a child first saves the current last child if it has text. It then appends an empty child
 * that is already in edit mode and publishes the edit event, so every other node leaves edit mode.
 * Deleting removes this node from the parent page's Instructions. GetInstruction rebuilds the
 * domain object from the committed names of this node and all its descendants.
 */
using Domain.Models.VisualInspections;
using Presentation.ViewModel.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Presentation.ViewModel.ViewModels
{
    public class FirstLevelInstructionViewModel : BaseInstructionViewModel
    {
        private readonly IEventAggregator eventAggregator;

        public FirstLevelInstructionViewModel(FirstLevelInstruction firstLevelInstruction, VisualInspectionsPageViewModel parent, IEventAggregator eventAggregator) : 
            base (firstLevelInstruction.Name, eventAggregator)
        {
            Parent = parent;
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            
            // The lazy Select is enumerated once by the ObservableCollection constructor, so each
            // child view model is created exactly once.
            var subInstructions = firstLevelInstruction.SubInstructions.Select(s => new SecondLevelInstructionViewModel(s, this, eventAggregator));

            SubInstructions = new ObservableCollection<SecondLevelInstructionViewModel>(subInstructions);
        }

        public ObservableCollection<SecondLevelInstructionViewModel> SubInstructions { get; }
        public VisualInspectionsPageViewModel Parent { get; }
        
        protected override void AddNewSubInstructionMethod()
        {
            // Keeps a filled but unsaved last child from reaching the edit event below without a
            // committed name, where it would remove itself.
            SaveLastSubInstructionIfFilled();
            
            var viewModel = new SecondLevelInstructionViewModel(
                new SecondLevelInstruction(string.Empty, Array.Empty<ThirdLevelInstruction>()),
                this, eventAggregator)
            {
                CanEdit = true
            };
            
            SubInstructions.Add(viewModel);
            
            // Published only after the child is in the collection, so any blank sibling removes
            // itself while the new child stays in edit mode.
            eventAggregator.Publish(new EditInstructionEnabledEvent(viewModel));
        }

        private void SaveLastSubInstructionIfFilled()
        {
            var lastSubInstruction = SubInstructions.LastOrDefault();
            // Saves only when the child has text; an empty last child is left as it is and removes
            // itself when the edit event arrives.
            if (lastSubInstruction != null && !string.IsNullOrEmpty(lastSubInstruction.EditedName))
            {
                lastSubInstruction.Save.Execute(null);
            }
        }

        protected override void DeleteInstructionMethod()
        {
            Parent.Instructions.Remove(this);
        }

        /// <summary>
        /// Uses Name, not EditedName, so text still being edited is not included in the rebuilt
        /// instruction.
        /// </summary>
        internal FirstLevelInstruction GetInstruction()
        {
            var subInstructions = SubInstructions.Select(s => s.GetInstruction()).ToArray();
            return new FirstLevelInstruction(Name, subInstructions);
        }
    }
}
