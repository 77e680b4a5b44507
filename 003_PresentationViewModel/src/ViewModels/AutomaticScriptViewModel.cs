/*
 * Wraps one AutomaticScript model so a device's script list can show and edit it. Id, Name,
 * Description and Steps are read-only and forward to the wrapped model. Replacing the model
 * through the AutomaticScript setter or through UpdateWith raises change notifications for the
 * model and for all four of those properties together. IsSelected is list state kept here, not in
 * the model. The Edit command opens the edit dialog with the device given at construction and the
 * model held at that moment.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class AutomaticScriptViewModel : ViewModel, IModelMapper<AutomaticScript>
    {
        private readonly IEditAutomaticScriptDialog editAutomaticScriptDialog;

        /// <summary>
        /// Set once in the constructor. A later device change elsewhere does not reach this
        /// instance, so Edit keeps passing this device.
        /// </summary>
        private Device currentDevice;
        #region Constructors

        public AutomaticScriptViewModel(Device device, AutomaticScript automaticScript, IEditAutomaticScriptDialog editAutomaticScriptDialog)
        {
            currentDevice = device ?? throw new ArgumentNullException("device");
            AutomaticScript = automaticScript ?? throw new ArgumentNullException("automaticScript");
            this.editAutomaticScriptDialog = editAutomaticScriptDialog ?? throw new ArgumentNullException("editAutomaticScriptDialog");
        }

        #endregion

        #region Properties

        private AutomaticScript _automaticScript;
        /// <summary>
        /// There is no equality check here, so assigning even the same instance raises all five
        /// notifications again.
        /// </summary>
        public AutomaticScript AutomaticScript
        {
            get
            {
                return _automaticScript;
            }
            set
            {
                _automaticScript = value;
                OnPropertyChanged(nameof(AutomaticScript));
                UpdateProperties();
            }
        }

        public Guid Id
        {
            get
            {
                return AutomaticScript.Id;
            }
        }

        public string Name
        {
            get
            {
                return AutomaticScript.Name;
            }
        }

        public string Description
        {
            get
            {
                return AutomaticScript.Description;
            }
        }

        public IEnumerable<AutomaticScriptStep> Steps
        {
            get
            {
                return AutomaticScript.Steps;
            }
        }

        public string EditAutomaticScriptText
        {
            get
            {
                return Resources.EditAutomaticScript;
            }
        }

        private bool _isSelected;
        /// <summary>
        /// Notifies only on an actual change, so the list can reassign the same value without
        /// raising extra events.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        private ICommand _edit;
        /// <summary>
        /// Created on the first read and reused afterwards, so every binding sees the same command
        /// instance.
        /// </summary>
        public ICommand Edit
        {
            get
            {
                if (_edit == null)
                {
                    _edit = new CommunityToolkit.Mvvm.Input.RelayCommand(EditAutomaticScriptMethod);
                }
                return _edit;
            }
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Builds a new AutomaticScript from the current property values instead of returning the
        /// held instance.
        /// </summary>
        public virtual AutomaticScript ToModel()
        {
            return new AutomaticScript(Id, Name, Description, Steps);
        }

        #endregion

        /// <summary>
        /// Goes through the property setter, so views get the same notifications as with a direct
        /// assignment.
        /// </summary>
        public void UpdateWith(AutomaticScript automaticScript)
        {
            AutomaticScript = automaticScript;
        }

        #region Private methods

        private void UpdateProperties()
        {
            OnPropertyChanged(nameof(Id));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Steps));
        }

        private void EditAutomaticScriptMethod()
        {
            editAutomaticScriptDialog.Show(currentDevice, AutomaticScript);
        }

        #endregion
    }
}
