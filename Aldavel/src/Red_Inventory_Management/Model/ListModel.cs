/*
 * Holds the shared state of a list screen over entities of type Entity. That state covers the rows
 * as both a List and an ObservableCollection, the single and multiple selection, display names,
 * and refresh and close commands. Subclasses supply RefreshList. Closing goes through
 * ValidateClose, which raises OnClose before Close; the default Close either closes a passed
 * Window or sets CloseWindowFlag for a bound view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Red_Inventory_Management.Model
{
    public abstract class ListModel<Entity> : BindableBase
    {
        private ICommand _refreshListCommand;

        /// <summary>
        /// Created on first read with no can-execute rule; the abstract RefreshList gets the
        /// command parameter.
        /// </summary>
        public ICommand RefreshListCommand
        {
            get
            {
                if (_refreshListCommand == null)
                {
                    _refreshListCommand = new RelayCommand(RefreshList);
                }
                return _refreshListCommand;
            }
            set
            {
                SetProperty(ref _refreshListCommand, value, "RefreshListCommand");
            }
        }

        protected abstract void RefreshList(object parameter);

        private string _tableName;

        /// <summary>
        /// Falls back to "Table" whenever it is read while unset, including after being set to
        /// null; that default is stored without change notification.
        /// </summary>
        public string TableName
        {
            get
            {
                if (_tableName == null)
                {
                    _tableName = "Table";
                }
                return _tableName;
            }
            set
            {
                SetProperty(ref _tableName, value, "TableName");
            }
        }

        private List<Entity> _list;
        /// <summary>
        /// List and ListObClc are separate properties; setting one does not fill the other.
        /// </summary>
        public List<Entity> List
        {
            get
            {
                return _list;
            }
            set
            {
                SetProperty(ref _list, value, "List");
            }
        }

        private ObservableCollection<Entity> _listObClc;
        public ObservableCollection<Entity> ListObClc
        {
            get
            {
                return _listObClc;
            }
            set
            {
                SetProperty(ref _listObClc, value, "ListObClc");
            }
        }

        private Entity _selectedItem;
        public Entity SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetProperty(ref _selectedItem, value, "SelectedItem");
            }
        }

        List<Entity> _selectedItems;
        public List<Entity> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                SetProperty(ref _selectedItems, value, "SelectedItems");
            }
        }

        /// <summary>
        /// Default rule for commands that need a selection: true only when SelectedItem is not
        /// null.
        /// </summary>
        protected virtual bool ItemSelected(object parameter) { return SelectedItem != null; }

        private string _itemName;

        /// <summary>
        /// Reads as "record" while no name has been set, stored without change notification.
        /// </summary>
        public string ItemName
        {
            get
            {
                if (_itemName == null)
                {
                    _itemName = "record";
                }
                return _itemName;
            }
            set
            {
                SetProperty(ref _itemName, value, "ItemName");
            }
        }

        public event CloseDlg OnClose;
        public delegate void CloseDlg();
       

        private ICommand _closeCommand;
        private bool? _CloseWindowFlag;
        private bool cancelClicked;

        protected virtual bool CloseCanExecute(object parameter) { return true; }
        /// <summary>
        /// Virtual so subclasses can refuse or add steps; the default always returns true.
        /// </summary>
        protected virtual bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// A Window parameter is closed directly, while null tells a bound view to close through
        /// CloseWindowFlag. A non-null parameter that is not a Window makes the cast throw.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                ((Window)parameter).Close();
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }

        public bool? CloseWindowFlag
        {
            get { return _CloseWindowFlag; }
            set
            {
                _CloseWindowFlag = value;
                this.RaisePropertyChanged("CloseWindowFlag");
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(ValidateClose, CloseCanExecute);
                }
                return _closeCommand;
            }
            set
            {
                SetProperty(ref _closeCommand, value, "CloseCommand");
            }
        }

        /// <summary>
        /// Raises OnClose first, so listeners run before Close does, then closes through the
        /// overridable Close and ignores its result.
        /// </summary>
        private void ValidateClose(object parameter)
        {
            cancelClicked = true;
            if (OnClose != null)
            {
                OnClose();
            }
            Close(parameter);
        }
    }
}
