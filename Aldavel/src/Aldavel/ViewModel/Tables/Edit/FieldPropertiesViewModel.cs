/*
 * View model for a dialog that edits one field's display settings: its shown name, original name,
 * display index, visibility and whether it belongs to a grid. Saving stores nothing here. It hands
 * the view model to whichever of two events matches IsGridSetting. Closing either closes the
 * window passed as the command parameter or sets the inherited CloseWindowFlag.
 */
using CommonLib;
using DevExpress.Mvvm;
using EntityLayer.TableEntity;
using Red_Inventory_Management.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Aldavel;
using Aldavel.Model;

namespace Aldavel.ViewModel.Tables.Edit
{
    class FieldPropertiesViewModel : EditItemModel<BalanceSheetEntity>
    {
        private string _name;
        private bool _isVisible;
        private string _originalName;
        private int _displayIndex;
        private bool _isGridSetting;
        public FieldPropertiesViewModel() : base(null)
        {
        }
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, nameof(Name));
            }
        }   
        public string OriginalName
        {
            get { return _originalName; }
            set
            {
                SetProperty(ref _originalName, value, nameof(OriginalName));
            }
        }
        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                SetProperty(ref _displayIndex, value, nameof(DisplayIndex));
            }
        }
        public bool IsGridSetting
        {
            get { return _isGridSetting; }
            set
            {
                SetProperty(ref _isGridSetting, value, nameof(IsGridSetting));
            }
        }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                SetProperty(ref _isVisible, value, nameof(IsVisible));
            }
        }
        /// <summary>
        /// Two fixed choices for a show/hide selector, with "Show" paired with true and "Hide" with
        /// false.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>()
        {
            new CustomList<string, bool>("Show",true),
            new CustomList<string, bool>("Hide", false),
        };
        public List<CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set
            {
                SetProperty(ref _customListShowHide, value, nameof(CustomListShowHide));
            }
        }
        /// <summary>
        /// Handlers receive this view model itself and read the edited values straight from its
        /// properties.
        /// </summary>
        public delegate void SaveDlg(FieldPropertiesViewModel fieldPropertiesViewModel);
        public event SaveDlg OnSave;
        public event SaveDlg OnSaveGrid;
        /// <summary>
        /// At most one event fires: OnSave for an ordinary field, or OnSaveGrid when IsGridSetting
        /// is true. With no subscriber nothing happens, and the method still returns true.
        /// </summary>
        protected override bool Save(object parameter)
        {
            if (!_isGridSetting && OnSave != null)
            {
                OnSave.Invoke(this);
            }
            if (_isGridSetting && OnSaveGrid != null)
            {
                OnSaveGrid?.Invoke(this);
            }
            return true;
        }
        /// <summary>
        /// Does nothing and always reports success.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }
        /// <summary>
        /// SettingVisibility is reset to Visible before closing. A non-null parameter must be a
        /// Window, since the cast throws InvalidCastException otherwise.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = Visibility.Visible;
            if(parameter!=null)
            {      
                ((Window)parameter).Close();
            }
            else
            {
                CloseWindowFlag = true; 
            }
            return true;
        }
    }
}
