/*
 * Edits an alternate unit whose name must match a member of the Unit enumeration. The constructor
 * fills Units with every enum name. For an existing record it then loads the stored name into
 * UnitText, whose setter narrows Units by case-insensitive substring. Save parses UnitText back to
 * the enum and stores the trimmed name with the member's integer as ParentUnitId. It then inserts
 * or modifies through ManageAlternateUnit and, on success, closes through CloseFinally.
 */
#region Using directive

using BusinessLayer;
using CommonLib;
using EntityLayer.TableEntity;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aldavel.Model;

#endregion Using directive

namespace Red_Inventory_Management.ViewModel
{
    public class EditAlternateUnitViewModel : EditItemModel<AlternateUnitEntity>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string UnitLabelText { get; set; } = "Unit";

        public EditAlternateUnitViewModel(AlternateUnitEntity item,
             bool newRecord, string itemName)
            : base(item, newRecord, itemName)
        {
            SettingVisibility = System.Windows.Visibility.Collapsed;
            // Units must exist before FillParentUnits and LoadExistingData run, because both reach
            // Units.Clear(). LoadExistingData reaches it through the UnitText setter.
            Units = new ObservableCollection<CustomList<string, string>>();
            FillParentUnits("");

            if (!NewRecord)
            {
                LoadExistingData();
            }
        }

        private void LoadExistingData()
        {
            // Without an Id there is nothing to look up. Setting UnitText here also narrows Units
            // to names that contain the stored name.
            if (!string.IsNullOrEmpty(this.Item.Id))
            {
                AlternateUnitEntity alternateUnitEntity = ManageAlternateUnit.GetAlternateUnitById(this.Item.Id);
                this.UnitText = alternateUnitEntity.Name;
                SelectedUnit = new CustomList<string, string>
                {
                    DisplayName = alternateUnitEntity.Name,
                    Value = alternateUnitEntity.ParentUnitId

                };
            }
        }

        public ObservableCollection<CustomList<string, string>> Units { get; set; }

        public CustomList<string, string> SelectedUnit
        {
            get { return _selectedUnit; }
            set { _selectedUnit = value; SetProperty(ref _selectedUnit, value); }
        }

        private CustomList<string, string> _selectedUnit;

        /// <summary>
        /// An empty searchText matches every name, because every string contains the empty string.
        /// Each entry shows the enum name and carries the member's integer as text, so a member
        /// whose value is 3 gets Value "3".
        /// </summary>
        private void FillParentUnits(string searchText)
        {
            Units.Clear();
            foreach (var item in Enum.GetValues(typeof(Unit)).Cast<Unit>().Select(e => e.ToString()).ToList())
            {
                if (item.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    Units.Add(new CustomList<string, string>
                    {
                        DisplayName = item,
                        Value = ((Int32)Enum.Parse(typeof(Unit), item)).ToString()
                    });
                }
            }

        }

        public string UnitText
        {
            get { return _unitText; }
            set
            {
                SetProperty(ref this._unitText, value);
                FillParentUnits(_unitText);
            }
        }
        private string _unitText;

        protected override bool Save(object parameter)
        {
            log.Debug("Save " + this.ItemName);
            if (string.IsNullOrWhiteSpace(UnitText))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter unit name.");
                return false;
            }

            Unit unitType;
            try
            {
                // Parsing ignores case, so any casing of a member name is accepted. Text that
                // names no member throws here and is reported as invalid instead of being saved.
                unitType = (Unit)Enum.Parse(typeof(Unit), UnitText, true);
            }
            catch (Exception ex)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Invalid unit name.");
                return false;
            }

            Item.Name = UnitText.Trim();
            // ParentUnitId holds the enum's integer as a string, the same form that
            // FillParentUnits puts in Value.
            Item.ParentUnitId = ((int)unitType).ToString();

            bool result = false;
            if (NewRecord)
            {
                // An Id already on the entity is kept, and a GUID is created only when the Id is
                // null.
                Item.Id = Item.Id ?? Guid.NewGuid().ToString();
                result = ManageAlternateUnit.NewAlternateUnit(Item);
            }
            else
            {
                result = ManageAlternateUnit.ModifyAlternateUnit(Item);
            }
            // A false result from either call is reported as a duplicate, and the window stays
            // open.
            if (!result)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Alternate unit already exists.");
                return false;
            }
            SaveEdit = true;
            CloseFinally(parameter);
            return true;
        }

        private bool _isEdited = false;

        protected override bool Close(object parameter)
        {
            // With no pending edits the window closes at once. Otherwise the user must answer Yes,
            // and No leaves it open and returns false.
            if (!_isEdited)
            {
                return CloseFinally(parameter);
            }
            var result = MessageBox.Show("Exit Without Save?", Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                return CloseFinally(parameter);
            }

            return false;
        }

        /// <summary>
        /// A Window passed as the parameter is closed directly. Any other parameter, including
        /// null, sets CloseWindowFlag for the view to act on, and both paths return true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null && parameter is Window window)
            {
                window.Close();
            }
            else
            {
                this.CloseWindowFlag = true;
            }
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return false;
        }
    }
}
