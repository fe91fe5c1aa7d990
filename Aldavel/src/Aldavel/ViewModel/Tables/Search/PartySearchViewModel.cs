/*
 * Drives a party lookup dialog. It loads customers or dealers from the partner service, filters
 * them by search text after a short delay, and lets the keyboard move the selection up and down
 * the loaded list. Typed text flows from SearchText through a 500 ms timer into FilterItems, then
 * into the Filter setter, which calls GetRecordsBy to replace List with the first ten matching
 * rows. The transaction type given at construction decides which partner list is read and whether
 * a new partner is flagged as supplier or customer. The navigation methods share an index cursor
 * and remember the calling window in _paramter, which CloseWindow later uses to set DialogResult
 * and close the dialog.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using log4net;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;

namespace Aldavel.ViewModel.Tables.Search
{
    public class PartySearchViewModel : SearchModel<PartnerEntity>
    {

        #region Property
        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Partner service used for listing, counting and creating partners; only the
        /// three-argument constructor assigns it.
        /// </summary>
        IManagePartners _managePartner;
        IManageProducts _manageProducts;
        int _showColumnForMedicalOnly;
        public object Filter
        {
            get
            {
                return filter;
            }
            set
            {
                SetProperty(ref filter, value);
                // The reload sits outside SetProperty, so every assignment fetches rows starting
                // at index 0, ten at a time, even when the value compares equal; RefreshList and
                // FilterItems rely on this.
                GetRecordsBy(0, 10, Filter);
            }
        }
        /// <summary>
        /// Initial sort is by Name ascending with no search text; the constructor's RefreshList
        /// call replaces it.
        /// </summary>
        object filter = new SortData("Name", ListSortDirection.Ascending);
        private ICommand _goTo2;
        private ICommand _goTo3;
        #endregion
        public PartySearchViewModel(TransactionType transactionType, IManageProducts manageProducts, IManagePartners managePartner) : base(transactionType)
        {
            try
            {
                ItemName = "party";
                TableName = "Party";
                Title = "Party Search";
                _managePartner = managePartner;
                _manageProducts = manageProducts;
               
                _transactionTypes = transactionType;
                // Set to 180 when the configured store type equals the Medical_Store description,
                // and to 0 otherwise.
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                // Loads the first page through the Filter setter, so List is filled when
                // construction ends.
                RefreshList(null);
            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-GetTotalCount", ex);
            }
            // Assigned again after the try block, so the transaction type is set even if an
            // earlier step inside the try throws.
            _transactionTypes = transactionType;
        }

        public int ShowColumnForMedicalOnly { get => _showColumnForMedicalOnly; set => SetProperty(ref _showColumnForMedicalOnly, value); }

        public event EventHandler<Aldavel.Model.EventArgs<string>> ViewChanged;

        public string PageId { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// Sets only the page id and title; the services and the transaction type stay unassigned.
        /// </summary>
        public PartySearchViewModel(string pageIndex = "1")

        {
            PageId = pageIndex;
            Title = "View 1";
        }

        bool _isProductListFocused;
        public bool IsProductListFocused
        {
            get => _isProductListFocused;
            set
            {
                SetProperty(ref _isProductListFocused, value);
            }
        }

        protected override void SendSelectedItem(object parameter)
        {
            SendSelectedItemAction(parameter);

        }
        /// <summary>
        /// SendSelectedItem ignores the returned string. With no selection and more than one row,
        /// nothing closes and a prompt text is returned. With one row or none, List[0] is selected
        /// but the window stays open, so a second call is needed to close it.
        /// </summary>
        private string SendSelectedItemAction(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    if (List.Count > 1)
                    {
                        return "Please select item";

                    }
                    else
                    {
                        SelectedItem = List[0];
                        return string.Empty;
                    }
                }
                else if (SelectedItem != null)
                {
                    // Only an existing selection closes the dialog.
                    CloseWindow(parameter);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-EditItem", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// A null parameter falls back to the window stored by the last navigation step; if none
        /// was stored, only CloseWindowFlag is set. A non-null parameter must be a Window or the
        /// cast throws.
        /// </summary>
        void CloseWindow(object parameter)
        {
            if (parameter == null)
            {
                parameter = _paramter;
                if (parameter != null)
                {
                    ((Window)parameter).DialogResult = true;
                    // When a window was stored, closing goes through CloseCommand rather than
                    // through CloseWindowFlag alone.
                    CloseCommand.CheckAndExecute(parameter);
                }
                else
                    CloseWindowFlag = true;
            }
            else
            {
                ((Window)parameter).DialogResult = true;
                CloseWindowFlag = true;

            }
        }

        /// <summary>
        /// Moves the selection down through List with the shared index cursor and wraps to the top.
        /// Example with three rows and nothing selected: the first call selects row 0 and sets
        /// index to 1. The next calls select rows 1 and 2 and leave index at 3. The call after that
        /// resets index to 0 and selects row 0, and the next one selects row 0 again while moving
        /// index to 1.
        /// </summary>
        protected override void SelectItem(object parameter)
        {
            try
            {
                // An array argument carries the owning window at position 0 and another
                // PartySearchViewModel at position 1, whose selection is copied; this branch
                // returns before the focus flag is set.
                if (parameter is Array array)
                {
                    _paramter = (Window)array.GetValue(0);
                    var item1 = (PartySearchViewModel)array.GetValue(1);
                    SelectedItem = item1.SelectedItem;
                    return;
                }
                else if (SelectedItem == null)
                {
                    // Index 1 points at the row after the one just selected, so the next step
                    // moves to row 1.
                    index = 1;
                    _paramter = parameter;
                    SelectedItem = List.FirstOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (List.Count > index)
                    {
                        SelectedItem = List[index++];
                    }
                    else
                    {
                        index = 0;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[0];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-EditItem", ex);

            }
        }
        /// <summary>
        /// Navigation cursor shared by SelectItem, AddNew and SelectUpItem. SelectItem leaves it
        /// one past the current row; the upward walks leave it one before.
        /// </summary>
        int index = 0;
        PartnerEntity _selectedPartner;
        /// <summary>
        /// Moves upward: each call selects List[index] and then decrements index. After a downward
        /// step has left index one past the current row, the first call here selects the row below
        /// the current one. Example: row 1 was selected by SelectItem, so index is 2, and this call
        /// selects row 2 and sets index to 1.
        /// </summary>
        protected override void AddNew(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = 1;
                    _paramter = parameter;
                    SelectedItem = List.FirstOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (List.Count > index)
                    {
                        SelectedItem = List[index--];
                    }
                    else
                    {
                        index = 0;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[0];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {

                log.Error("PartySearchViewModel-SelectUpItem", ex);

            }
        }
        public PartnerEntity SelectedPartner { get => _selectedPartner; set { SetProperty(ref _selectedPartner, value); } }
        /// <summary>
        /// Window remembered by the navigation steps, so CloseWindow(null) can close it later.
        /// </summary>
        private object _paramter;
        private TransactionType _transactionTypes;
        /// <summary>
        /// Typed party name. When it is not empty, OpenAddWindow creates the partner from it
        /// without showing a dialog.
        /// </summary>
        private string _partyName;

        public TransactionType TransactionTypes
        {
            get
            {
                return _transactionTypes;
            }
            set
            {

                _transactionTypes = value;
            }
        }

        public string PartyName { get => _partyName; set => SetProperty(ref _partyName, value); }

        protected override void OpenEditWindow(object parameter)
        {
            try
            {
                log.Debug($"Edit {ItemName} button");
                var item1 = new PartnerEntity();
                ICommonFuncDI commonFuncDI = new CommonFuncDI();
                // Edits a copy of the selected partner, so the listed row only changes through the
                // refresh after a save.
                EntityCloner.CloneProperties(SelectedItem, item1);
                var addPartnerWindowVm = new EditPartnerViewModel(item1, false, ItemName, commonFuncDI, _managePartner);
                addPartnerWindowVm.WindowState = System.Windows.WindowState.Normal;
                var ow = new EditItemWindow
                {
                    DataContext = addPartnerWindowVm
                };
                CommonAldavel.TopMostWindow(ow);
                // ShowDialog blocks until the edit window closes, so SaveEdit is read only after
                // the user finishes.
                ow.ShowDialog();
                if (addPartnerWindowVm.SaveEdit)
                {
                    item1 = addPartnerWindowVm.Item;
                    NotificationProvider.Info("Partner saved", $"Partner name:{item1.Name}");
                    RefreshList(parameter);
                    // After the reload, the saved partner is found again by Id rather than by
                    // reference; if several rows share the Id, the last one stays selected.
                    foreach (var item in List)
                    {
                        if (item1.Id == item.Id)
                        {
                            SelectedItem = item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                log.Error("PartnerViewModel-EditItem", ex);
            }
        }

        /// <summary>
        /// There are two paths. A non-empty PartyName creates the partner at once from that name
        /// and the store's state code; an empty one opens the edit dialog on a blank partner. On
        /// both paths Purchase marks the partner as supplier, Sale marks it as customer, and any
        /// other type sets neither. There is no try/catch here, so failures reach the caller.
        /// </summary>
        protected override void OpenAddWindow(object parameter)
        {
            ICommonFuncDI commonFuncDI = new CommonFuncDI();
            if (!string.IsNullOrEmpty(_partyName))
            {
                PartnerEntity newP_1 = new PartnerEntity();
                newP_1.Name = _partyName;
                if (_transactionTypes == TransactionType.Purchase)
                {
                    newP_1.Supplier = true;

                }
                else if (_transactionTypes == TransactionType.Sale)
                {
                    newP_1.Customer = true;

                }
                newP_1.StateCode = Common.CommonInfo.StoreStateCode;
                newP_1.State = CommonFunc.GetStateNameByValue(Common.CommonInfo.StoreStateCode);
                // Saved directly, without the dialog, so neither the selection nor the window
                // changes on this path.
                _managePartner.NewPartner(newP_1);
                PartyName = newP_1.Name;
            }
            else
            {
                var newP = new PartnerEntity();
                if (_transactionTypes == TransactionType.Purchase)
                {
                    newP.Supplier = true;

                }
                else if (_transactionTypes == TransactionType.Sale)
                {
                    newP.Customer = true;

                }
                var addOutwardWindowVm = new EditPartnerViewModel(newP, true, "Partner", commonFuncDI, _managePartner);
                addOutwardWindowVm.WindowState = System.Windows.WindowState.Normal;
                var ow = new EditItemWindow
                {
                    DataContext = addOutwardWindowVm
                };
                CommonAldavel.TopMostWindow(ow);
                ow.ShowDialog();
                if (addOutwardWindowVm.SaveEdit)
                {
                    newP = addOutwardWindowVm.Item;
                    PartyName = newP.Name;
                    SelectedPartner = newP;
                    SelectedItem = newP;
                    NotificationProvider.Info("New Party Added", $"Party name:{newP.Name}");
                   // Only a saved dialog closes the search window, and the new partner is already
                   // selected when it does.
                   CloseWindow(parameter);

                }
            }
            // Reloads the first page on both paths, also after a cancelled dialog.
            RefreshList("");
        }

        /// <summary>
        /// Upward walk guarded by index &gt;= 0. Example with three rows where downward steps
        /// selected row 2 and left index at 3: the first call here fails the Count check, resets
        /// index to 0 and selects row 0.
        /// </summary>
        protected override void SelectUpItem(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = 1;
                    _paramter = parameter;
                    SelectedItem = List.FirstOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (index >= 0 && List.Count > index)
                    {
                        // Same upward walk as AddNew; once index goes negative the else branch
                        // resets it and selects the first item.
                        SelectedItem = List[index--];
                    }
                    else
                    {
                        index = 0;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[0];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {

                log.Error("PartySearchViewModel-SelectUpItem", ex);

            }
        }
      

        protected override void RefreshList(object parameter)
        {

            try
            {

                log.Debug($"Refresh {ItemName} list");
                // Assigning Filter triggers GetRecordsBy through its setter, which reuses the
                // search text already held in _searchText.
                Filter = GetSortData();
            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-RefreshList", ex);
            }
        }

        /// <summary>
        /// When the SearchText timer calls this, it runs on a thread-pool thread, so the reload
        /// through Filter happens there and not on the UI thread. A null parameter leaves the text
        /// null until GetSortData turns it into an empty string.
        /// </summary>
        protected override void FilterItems(object parameter)
        {

            try
            {
                var search = (parameter != null ? parameter.ToString() : null);

                // Written to the field rather than to SearchText, so no new timer is started.
                _searchText = search;

                Filter = GetSortData();

            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-FilterItem", ex);
            }
        }

        string _searchText;
        Timer _timerSearch;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                try
                {

                    // Each keystroke replaces the pending one-shot timer; the list is filtered 500 ms
                    // after the value is set, passing the typed text to FilterItems as its state.
                    _timerSearch?.Dispose();
                    // Created disarmed and then started with Change, so _timerSearch already
                    // refers to this timer before its callback can run.
                    _timerSearch = new Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                    _timerSearch.Change(500, Timeout.Infinite);
                    SetProperty(ref _searchText, value);
                }
                catch (Exception ex)
                {

                    log.Error("InventoryViewModel-SearchText", ex);
                }
            }
        }
       
        private SortData GetSortData()
        {
            // Null becomes an empty string and is stored back, so later list calls also receive
            // "".
            _searchText = _searchText == null ? "" : _searchText;
            return new SortData("Name", ListSortDirection.Ascending, _searchText);
        }

        public int GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                // The count comes from ListPartnersCount with no arguments, so it does not depend
                // on the search text or the transaction type. Any failure returns 0.
                var count = _managePartner.ListPartnersCount();
                return count;
            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                // Sale and Payment read customers, Purchase reads dealers, and any other type
                // falls back to customers.
                if (_transactionTypes == TransactionType.Sale||_transactionTypes==TransactionType.Payment)
                {
                    List = _managePartner.ListCustomers(_searchText, startingIndex, numberOfRecords, sortData);
                }
                else if (_transactionTypes == TransactionType.Purchase)
                {
                    List = _managePartner.ListDealers(_searchText, startingIndex, numberOfRecords, sortData);
                }
                else
                {
                    List = _managePartner.ListCustomers(_searchText, startingIndex, numberOfRecords, sortData);
                }
                // Rows reach callers through List; the returned collection is always empty, and
                // the catch also returns an empty one.
                var sortList = new List<object>();
             
                return sortList;
            }
            catch (Exception ex)
            {

                log.Error("ProductsViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }

        /// <summary>
        /// The parameter must be a Window, or the cast throws.
        /// </summary>
        protected override bool Close(object parameter)
        {
            ((Window)parameter).Close();
            return true;
        }
    }
}
