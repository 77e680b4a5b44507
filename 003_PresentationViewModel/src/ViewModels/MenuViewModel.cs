/*
 * Menu entry that can hold child entries and, through its ChangeMenu command, announces a
 * selection by publishing a MenuChangedEvent on the injected event publisher rather than switching
 * any view itself.
 */
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Events;
using System.Collections.Generic;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class MenuViewModel : ViewModelInfo
    {
        private readonly IEventPublisher eventPublisher;

        #region Public Properties

        public IEnumerable<MenuViewModel> SubMenus
        {
            get { return _subMenus; }
            set
            {
                // IEnumerable has no value equality here, so this is a reference check: assigning
                // a different collection with the same items still raises the notification.
                if (_subMenus != value)
                {
                    _subMenus = value;
                    OnPropertyChanged(nameof(SubMenus));
                }
            }
        }
        public ICommand ChangeMenu
        {
            get
            {
                // Created on first access and reused, so bindings always receive the same command
                // instance.
                _changeMenu ??= new RelayCommand<ViewModelInfo>(ChangeMenuMethod);
                return _changeMenu;
            }
        }

        private IEnumerable<MenuViewModel> _subMenus;
        #endregion

        #region Commands

        private ICommand _changeMenu;
        #endregion

        #region Constructor

        public MenuViewModel(IEventPublisher eventPublisher, string name, string icon = "", string isSelectedicon = "", bool isEnabled = false)
              : base(name, icon, isSelectedicon, isEnabled)
        {
            this.eventPublisher = eventPublisher ?? throw new ArgumentNullException(nameof(eventPublisher));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Change Selected Menu
        /// </summary>
        /// <param name="selectedMenu"></param>
        private void ChangeMenuMethod(ViewModelInfo selectedMenu)
        {
            // The published menu is the command parameter, which can be any ViewModelInfo and not
            // necessarily this entry.
            eventPublisher.Publish(new MenuChangedEvent(selectedMenu));
        }

        #endregion
    }
}
