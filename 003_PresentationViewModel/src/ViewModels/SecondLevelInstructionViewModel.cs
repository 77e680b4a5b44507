/*
 * Middle level of the instruction tree: wraps a SecondLevelInstruction and builds one
 * ThirdLevelInstructionViewModel per child. Adding a child saves the current last child when it
 * has text. It then appends an empty child in edit mode and publishes the edit event, which makes
 * other nodes leave edit mode and blank ones remove themselves. Deleting removes this node from
 * its first-level parent. GetInstruction rebuilds the domain object from committed names.
 */
using Domain.Models.VisualInspections;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Presentation.ViewModel.Events;

namespace Presentation.ViewModel.ViewModels
{
    public class SecondLevelInstructionViewModel: BaseInstructionViewModel
    {
        private readonly IEventAggregator eventAggregator;

        public SecondLevelInstructionViewModel(SecondLevelInstruction secondLevelInstruction, FirstLevelInstructionViewModel parent, IEventAggregator eventAggregator) : base(secondLevelInstruction.Name, eventAggregator)
        {
            Parent = parent;
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Children are created once, when the ObservableCollection constructor enumerates this
            // query.
            var subInstructions = secondLevelInstruction.SubInstructions.Select(s => new ThirdLevelInstructionViewModel(s, this, eventAggregator));

            SubInstructions = new ObservableCollection<ThirdLevelInstructionViewModel>(subInstructions);
        }
        public ObservableCollection<ThirdLevelInstructionViewModel> SubInstructions { get; private set; }
        public FirstLevelInstructionViewModel Parent { get; }
        public FirstLevelInstruction SubInstruction { get; }
        protected override void AddNewSubInstructionMethod()
        {
            // Without this save, a filled but unsaved last child would keep a blank Name and
            // remove itself when the event below is published.
            SaveLastSubInstructionIfFilled();
            
            var viewModel = new ThirdLevelInstructionViewModel(
                new ThirdLevelInstruction(string.Empty),
                this, eventAggregator)
            {
                CanEdit = true
            };
            
            SubInstructions.Add(viewModel);
            
            // The new child is excluded from cancelling because it is the publisher; every other
            // node, at any level, leaves edit mode.
            eventAggregator.Publish(new EditInstructionEnabledEvent(viewModel));
        }

        private void SaveLastSubInstructionIfFilled()
        {
            var lastSubInstruction = SubInstructions.LastOrDefault();
            // An empty EditedName skips the save, so that child removes itself on the following
            // edit event.
            if (lastSubInstruction != null && !string.IsNullOrEmpty(lastSubInstruction.EditedName))
            {
                lastSubInstruction.Save.Execute(null);
            }
        }

        /// <summary>
        /// Removes this node from the first-level parent's SubInstructions; it leaves the page's
        /// list untouched.
        /// </summary>
        protected override void DeleteInstructionMethod()
        {
            Parent.SubInstructions.Remove(this);
        }

        /// <summary>
        /// Rebuilds the instruction from the committed Name and the children's committed names;
        /// unsaved edits are not included.
        /// </summary>
        internal SecondLevelInstruction GetInstruction()
        {
            var subInstructions = SubInstructions.Select(s => s.GetInstruction()).ToArray();
            return new SecondLevelInstruction(Name, subInstructions);
        }
    }
}
