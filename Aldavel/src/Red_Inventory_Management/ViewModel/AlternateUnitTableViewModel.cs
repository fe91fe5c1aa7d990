/*
 * Shows alternate units in a paged table, filtered by search text and by the parent unit chosen in
 * SelectedUnit, and opens a modal dialog to add or edit a unit. GetTotalCount and GetRecordsBy
 * implement the paging contract, and both read the shared _searchText and _selectedUnit fields;
 * GetRecordsBy also stores each fetched page in List. Refreshing and filtering never query
 * directly: they assign a new SortData to Filter. After a save, NewItem and EditItem refresh and
 * then search List for the saved Id to restore the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BusinessLayer;
using Common;
using EntityLayer;
using EntityLayer.TableEntity;
using log4net;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{
    public class AlternateUnitTableViewModel : TableModel<AlternateUnitEntity>, IPageControlContract
    {
        /// <summary>
        /// Search text used by every SortData that GetSortData builds; FilterItems keeps it trimmed
        /// and never null.
        /// </summary>
        private string _searchText = "";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sets labels and commands, then calls RefreshList so Filter holds a Name-ascending
        /// SortData with empty search text before any user input.
        /// </summary>
        public AlternateUnitTableViewModel()
        {
            ItemName = "AlternateUnit";
            TableName = "Product AlternateUnit";
            CatEditCommand = new RelayCommand(EditItem);
            CatDeleteCommand = new RelayCommand(DeleteItem);
            UnitLabelText = "Unit";
            ShowProductCategory = true;
            RefreshList(null);
        }

        #region Property

        /// <summary>
        /// The getter builds a new command on every read; executing it replaces Filter with the
        /// SortData passed in.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand => new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>((sort) =>
        {
            Filter = sort;
        });

        #region Filter
        private object filter = null;
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        #endregion

        #region Unit

        private string _unitText;
        public string UnitText
        {
            get { return _unitText; }
            // A null value is stored as an empty string, so readers of UnitText never get null.
            set { SetProperty(ref _unitText, value ?? ""); }
        }

        private CustomList<string, string> _selectedUnit = null;
        public CustomList<string, string> SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                // Changing the parent unit calls RefreshList, so Filter is replaced and both
                // paging methods read the new _selectedUnit value.
                SetProperty(ref _selectedUnit, value);
                RefreshList(null);
            }
        }
        public string UnitLabelText { get; set; }
        public bool ShowProductCategory { get; set; }

        #endregion

        /// <summary>
        /// Pointed at this instance by every RefreshList call.
        /// </summary>
        public AlternateUnitTableViewModel Service { get; set; }
        public ICommand CatEditCommand { get; set; }
        public ICommand CatDeleteCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A row passed as parameter becomes the selection; with no parameter the current
        /// SelectedItem is used, and with neither the method returns. The name is read before the
        /// delete so the notification can still show it. A false result from DeleteAlternateUnit is
        /// reported as the unit still being assigned to products, and nothing is refreshed.
        /// Exceptions are only logged.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter is AlternateUnitEntity item)
                {
                    SelectedItem = item;
                }
                if (SelectedItem == null)
                {
                    return;
                }

                string name = SelectedItem.Name;
                if (MessageBox.Show("Are you sure you want to delete " + name + "?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    bool isDeleted = ManageAlternateUnit.DeleteAlternateUnit(SelectedItem);
                    if (isDeleted)
                    {
                        RefreshList(parameter);
                        RefreshUserControlList();
                        NotificationProvider.Info("Alternate Unit Deleted", $"Unit: {name}");
                    }
                    else
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "This unit is set to one or more product.");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-DeleteItem", ex);
            }
        }

        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter is AlternateUnitEntity item)
                {
                    SelectedItem = item;
                }
                if (SelectedItem == null)
                {
                    return;
                }

                // The dialog edits a separate instance filled from SelectedItem by EntityCloner,
                // so the row in the table is not the object handed to the dialog.
                AlternateUnitEntity editUnit = new AlternateUnitEntity();
                EntityCloner.CloneProperties(SelectedItem, editUnit);

                EditAlternateUnitViewModel EPVM = new EditAlternateUnitViewModel(editUnit, false, ItemName);
                EPVM.WindowState = WindowState.Normal;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                // Only when the dialog reports SaveEdit is the list refreshed and the selection
                // restored.
                if (EPVM.SaveEdit)
                {                    
                    NotificationProvider.Info("Alternate Unit Saved", "Unit: " + EPVM.Item.Name);
                    RefreshList(parameter);
                    RefreshUserControlList();
                    // Scans the page currently held in List for the saved Id; if the item is not
                    // on that page, SelectedItem keeps its earlier value.
                    foreach (var item1 in List)
                    {
                        if (item1.Id == EPVM.Item.Id)
                        {
                            SelectedItem = item1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-EditItem", ex);
            }
        }

        protected override void NewItem(object parameter)
        {
            try
            {
                // The dialog gets a fresh entity and true as its second argument, where EditItem
                // passes a clone and false.
                EditAlternateUnitViewModel EPVM = new EditAlternateUnitViewModel(new AlternateUnitEntity(), true, ItemName);
                EPVM.WindowState = WindowState.Normal;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                if (EPVM.SaveEdit)
                {                    
                    NotificationProvider.Info("Alternate Unit Added", "Unit: " + EPVM.Item.Name);
                    RefreshList(parameter);
                    RefreshUserControlList();
                    foreach (var item in List)
                    {
                        if (item.Id == EPVM.Item.Id)
                        {
                            SelectedItem = item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Points Service at this instance and swaps Filter for a new SortData carrying the current
        /// search text; the parameter is not read.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                Service = this;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-RefreshList", ex);
            }
        }

        protected override void FilterItems(object parameter)
        {
            // Trims the parameter and maps null to empty, e.g. "  kg " becomes "kg" and null
            // becomes "".
            _searchText = parameter?.ToString()?.Trim() ?? "";
            Filter = GetSortData();
        }

        #region Paging
        public SortData GetSortData()
        {
            // Always sorts by Name ascending; only the search text varies.
            return new SortData("Name", System.ComponentModel.ListSortDirection.Ascending, _searchText);
        }

        public async Task<int> GetTotalCount()
        {
            try
            {
                // Awaiting the 1 ms delay makes the method return its task before the listing call
                // runs.
                await Task.Delay(1);
                // The count applies the same unit filter as GetRecordsBy.
                int count = ManageAlternateUnit.ListAlternateUnit(0, int.MaxValue, GetSortData(), _selectedUnit?.Value).Count;
                return count;
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// The sortData argument, not GetSortData, drives this query, while the parent unit filter
        /// comes from _selectedUnit and is null when no unit is selected. The page is kept in List
        /// for the reselection in EditItem and NewItem. On error an empty list is returned and List
        /// keeps its previous page.
        /// </summary>
        public ICollection<object> GetRecordsBy(int start, int count, object sortData)
        {
            try
            {
                string parentUnitId = _selectedUnit?.Value;
                List<AlternateUnitEntity> unitList = ManageAlternateUnit.ListAlternateUnit(start, count, sortData, parentUnitId);
                List = unitList;
                return unitList.Cast<object>().ToList();
            }
            catch (Exception ex)
            {
                log.Error("AlternateUnitViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }
        #endregion


        #endregion
    }
}
