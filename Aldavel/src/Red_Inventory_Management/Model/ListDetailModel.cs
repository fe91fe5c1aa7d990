/*
 * Extends the list view model with commands for a detail window: closing, printing and opening
 * settings. Print and OpenSetting are empty hooks that subclasses override.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Red_Inventory_Management.Model
{
    public abstract class ListDetailModel<Entity> : ListModel<Entity>
    {
        public ListDetailModel()
        {
        }

        private ICommand _closeCommand;
        /// <summary>
        /// Declares its own CloseCommand, hiding the one in ListModel, so closing through this type
        /// raises no OnClose and never sets CloseWindowFlag.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(Close, CloseCanExecute);
                }
                return _closeCommand;
            }
            set
            {
                SetProperty(ref _closeCommand, value, "CloseCommand");
            }
        }

        /// <summary>
        /// The command parameter must be the Window itself; null or any other object makes the cast
        /// throw.
        /// </summary>
        private void Close(object parameter)
        {
            ((Window)parameter).Close();
        }

        protected virtual bool CloseCanExecute(object parameter) { return true; }
        protected virtual void Print(object parameter) { }

        private bool _isPrintButtonVisible;
        public bool IsPrintButtonVisible
        {
            get
            {
                return _isPrintButtonVisible;
            }
            set
            {
                SetProperty(ref _isPrintButtonVisible, value, "IsPrintButtonVisible");
            }
        }

        private ICommand _printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    // No can-execute rule, so printing is always enabled.
                    _printCommand = new RelayCommand(Print);
                }
                return _printCommand;
            }
            set
            {
                SetProperty(ref _printCommand, value, "PrintCommand");

            }
        }

        private ICommand _settingCommand;
        public ICommand SettingCommand
        {
            get
            {
                if (_settingCommand == null)
                {
                    // Always enabled; runs OpenSetting with the command parameter, and the default
                    // does nothing.
                    _settingCommand = new RelayCommand(OpenSetting);
                }
                return _settingCommand;
            }
            set
            {
                SetProperty(ref _settingCommand, value, "SettingCommand");
            }
        }

        protected virtual void OpenSetting(object obj) { }
    }
}
