/*
 * Holds the edit state of one node in a three-level instruction tree: a committed Name, a working
 * EditedName, a CanEdit flag and the commands the view binds to. Entering edit mode copies Name
 * into EditedName and publishes an EditInstructionEnabledEvent. Every other node receives that
 * event and leaves edit mode, so only one node is edited at a time. Save copies EditedName back
 * into Name, and subclasses decide how children are added and how a node removes itself from its
 * parent.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public abstract class BaseInstructionViewModel: ViewModel
    {
        private readonly IEventAggregator eventAggregator;

        private string _name;
        /// <summary>
        /// Working copy bound to the editor; only SaveMethod moves it into Name.
        /// </summary>
        private string _editedName;
        private bool _canEdit;

        protected BaseInstructionViewModel(string name, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Commands must exist before EditedName is assigned below, because its setter calls
            // Save.NotifyCanExecuteChanged.
            InitializeCommands();

            Name = name;
            EditedName = name;
            // Every constructed node subscribes, so each node hears every edit request in the
            // tree, including requests from unrelated branches.
            Subscribe();
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<EditInstructionEnabledEvent>(OnEditInstructionEnabled);
        }

        private void OnEditInstructionEnabled(EditInstructionEnabledEvent e)
        {
            // The publisher stays in edit mode. Every other node cancels, and a node whose
            // committed Name is still blank removes itself.
            if (e.InstructionViewModel != this)
            {
                IgnoreEditMethod();
            }
        }

        public string SaveIcon => GetIcon("floppydisk_brown.svg");
        public string PenIcon => GetIcon("pen_blue.svg");
        public string TrashIcon => GetIcon("trash_DE3B40.svg");
        public string CheckIcon => GetIcon("check_14923E.svg");
        public string XmarkIcon => GetIcon("xmark_DE3B40.svg");

        public string CollapseToolTip => Resources.Collapse;
        public string ExpandToolTip => Resources.Expand;
        public string EditToolTip => Resources.EditInstruction;
        public string DeleteToolTip => Resources.DeleteInstruction;
        public string SaveToolTip => Resources.SaveInstruction;
        public string IgnoreTooltip => Resources.Ignore;
        public string AddNewInstructionText => Resources.AddNewInstruction;

        private void InitializeCommands()
        {
            Save = new RelayCommand(SaveMethod, CanSave);
            EnableEdit = new RelayCommand(EnableEditMethod);
            IgnoreEdit = new RelayCommand(IgnoreEditMethod);
            AddNewSubInstruction = new RelayCommand(AddNewSubInstructionMethod);
            DeleteInstuction = new RelayCommand(DeleteInstructionMethod);
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        public string EditedName
        {
            get => _editedName;
            set
            {
                if (_editedName != value)
                {
                    _editedName = value;
                    OnPropertyChanged(nameof(EditedName));

                    // Re-evaluates CanSave so the Save button follows the text: enabled for "a",
                    // disabled for "" or "   ".
                    Save.NotifyCanExecuteChanged();
                }
            }
        }
        
        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                if (_canEdit != value)
                {
                    _canEdit = value;
                    OnPropertyChanged(nameof(CanEdit));
                }
            }
        }

        public IRelayCommand Save { get; private set; }
        public IRelayCommand EnableEdit { get; private set; }
        public IRelayCommand IgnoreEdit { get; private set; }
        public IRelayCommand AddNewSubInstruction { get; private set; }
        public IRelayCommand DeleteInstuction { get; private set; }

        protected void EnableEditMethod()
        {
            CanEdit = true;
            // Drops any earlier unsaved text so editing always starts from the committed name.
            EditedName = Name;

            // Published after CanEdit is set, so the other nodes close their editors while this
            // one stays open.
            eventAggregator.Publish(new EditInstructionEnabledEvent(this));
        }

        private void IgnoreEditMethod()
        {
            CanEdit = false;

            // A node that was never saved, such as one just added with an empty name, is removed
            // instead of staying blank in the tree.
            if (string.IsNullOrWhiteSpace(Name))
                DeleteInstructionMethod();
        }

        private bool CanSave()
        {
            // Whitespace-only names are rejected as well as empty ones.
            return !string.IsNullOrWhiteSpace(EditedName);
        }

        private void SaveMethod()
        {
            Name = EditedName;
            CanEdit = false;
        }
        
        /// <summary>
        /// Subclasses decide where new children go and which parent collection this node leaves
        /// when it is deleted.
        /// </summary>
        protected abstract void AddNewSubInstructionMethod();
        protected abstract void DeleteInstructionMethod();
    }
}
