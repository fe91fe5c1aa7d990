/*
 * Presents a pick list of a partner's unpaid and partly paid transactions of one type, ending in a
 * "None" row. GetRecordsBy parses the stored receipt type, asks IManageTransactions for the
 * partner's heads, keeps the open ones and assigns the rows to the inherited List. RefreshList,
 * the Filter setter and FilterItems all reload through GetRecordsBy. Keyboard steps move a shared
 * index through List with wrap-around and remember the dialog window for SendSelectedItem.
 * OpenEditWindow looks up the chosen receipt again and opens the matching transaction editor.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.ListEntity;
using GSTRAPI;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aldavel.Model;
using Aldavel.Service;
using System.Threading;
using System.Windows.Input;
using Common;

namespace Aldavel.ViewModel.Tables.Search
{
    public class InvoiceSearchViewModel : SearchModel<InvoiceListEntity>
    {
        #region Variables
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _partnerId;
        private ICommonFuncDI _commonFuncDI;
        private IFileConfigGst _fileConfigGst;
        private IFileConfig _fileConfig;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;
        private IServiceProvider _serviceProvider;

        private int _showColumnForMedicalOnly;

        private ICommand _goTo2;
        private ICommand _goTo3;

        private bool _isProductListFocused;
        /// <summary>
        /// The dialog window saved by the navigation methods. SendSelectedItem uses it when it is
        /// called without a parameter.
        /// </summary>
        object _paramter;
        /// <summary>
        /// The row position chosen by the last keyboard step. Only SelectItem, AddNew and
        /// SelectUpItem write it.
        /// </summary>
        int index = 0;
        private object filter = new SortData("Name", System.ComponentModel.ListSortDirection.Ascending, null);
        public bool GetGSTInvoice { get; set; }
        #endregion Variables
        ICommonFuncDI commonFuncDI = new CommonFuncDI();
        /// <summary>
        /// Each assignment reloads List through GetRecordsBy. RefreshList assigns Filter and then
        /// calls GetRecordsBy itself, so it runs the query twice. The page sizes 100 and 10 have no
        /// effect, because GetRecordsBy does not pass them on.
        /// </summary>
        public object Filter { get => filter; set { SetProperty(ref filter, value); GetRecordsBy(0, 100, Filter); } }
        public InvoiceSearchViewModel Service { get; set; }

        private string _selRefReceiptType;

        /// <summary>
        /// RefreshList runs last because GetRecordsBy reads _selRefReceiptType, _partnerId,
        /// GetGSTInvoice and _manageTransactions, so all of them must be set first.
        /// _selRefReceiptType must be the name of a TransactionType value such as Sale; any other
        /// text makes Enum.Parse throw, and the load only logs the error.
        /// </summary>
        public InvoiceSearchViewModel(string partnerId, string selRefReceiptType, ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IFileConfig fileConfig, bool getGSTInvoice, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider)
        {
            try
            {
                _partnerId = partnerId;
                _selRefReceiptType = selRefReceiptType;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _commonFuncDI = commonFuncDI;
                _manageLogin = manageLogin;
                _manageTransactionSetting = manageTransactionSetting;
                _manageBatchNumbers = manageBatchNumbers;
                _fileConfigGst = fileConfigGst;
                ItemName = "product";
                TableName = "InvoiceSearch";
                _fileConfig = fileConfig;
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                GetGSTInvoice = getGSTInvoice;
                Title = "Invoice Search";
                _serviceProvider = serviceProvider;
                RefreshList(null);
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-GetTotalCount", exp);
            }
        }
        public int ShowColumnForMedicalOnly { get => _showColumnForMedicalOnly; set => SetProperty(ref _showColumnForMedicalOnly, value); }
        public event EventHandler<EventArgs<string>> ViewChanged;
        public string PageId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// This constructor leaves _selRefReceiptType null, so Enum.Parse in GetRecordsBy throws.
        /// The error is logged there, and List is not filled by this constructor's RefreshList.
        /// </summary>
        public InvoiceSearchViewModel(string pageIndex = "1")
        {
            PageId = pageIndex;
            Title = "View 1";
            RefreshList(null);
        }
        public bool IsProductListFocused { get => _isProductListFocused; set => SetProperty(ref _isProductListFocused, value); }
        #region Methods

        /// <summary>
        /// Works in two calls when nothing is selected. With at most one row, the first call
        /// selects List[0] and returns without closing, and the next call closes the dialog. With
        /// more than one row and no selection, it returns at once. Example: a partner with no open
        /// invoices has only the "None" row, so the first call selects it and the second confirms
        /// it. An empty List makes List[0] throw, and the error is only logged.
        /// </summary>
        override protected void SendSelectedItem(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    if (List.Count > 1) return;
                    SelectedItem = List[0];
                    return;
                }

                if (SelectedItem != null)
                {
                    // A saved or passed window gets DialogResult true, which closes a window shown
                    // with ShowDialog. Without any window, only CloseWindowFlag is raised.
                    if (parameter is null)
                    {
                        parameter = _paramter;
                        if (parameter != null)
                        {
                            ((Window)parameter).DialogResult = true;
                            (CloseCommand as RelayCommand).CheckAndExecute(parameter);
                        }
                        else
                        {
                            CloseWindowFlag = true;
                        }
                    }
                    else
                    {
                        ((Window)parameter).DialogResult = true;
                        CloseWindowFlag = true;
                    }

                }
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-SendSelectedItem", exp);
            }
        }
        /// <summary>
        /// Moves the selection down one row and wraps to the top. An object[] parameter instead
        /// holds the window at [0] and another instance at [1], whose selection is copied. Example
        /// with four rows: from index 3, 3+1 is not below 4, so index returns to 0.
        /// </summary>
        override protected void SelectItem(object parameter)
        {
            try
            {
                if (parameter is Array)
                {
                    var obj = (object[])parameter;
                    _paramter = (Window)(obj[0]);
                    var productViewmodel = (InvoiceSearchViewModel)obj[1];
                    SelectedItem = productViewmodel.SelectedItem;
                }
                else
                {
                    if (SelectedItem == null)
                    {
                        index = 0;
                        _paramter = parameter;
                        SelectedItem = List.FirstOrDefault();
                    }
                    else
                    {
                        _paramter = parameter;
                        if (index + 1 < List.Count)
                        {
                            index = index + 1;
                            SelectedItem = List[index];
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
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-EditItem", exp);
            }
        }
        /// <summary>
        /// Moves the selection up one row and wraps to the bottom, exactly as SelectUpItem does.
        /// Example with four rows: from index 1 the selection goes to index 0, and from 0 it wraps
        /// to index 3. With nothing selected, it starts at the last row, which after a load is the
        /// "None" row.
        /// </summary>
        override protected void AddNew(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = List.Count - 1;
                    _paramter = parameter;
                    SelectedItem = List.LastOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (index - 1 < List.Count && index - 1 >= 0)
                    {
                        index = index - 1;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        index = List.Count - 1;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[List.Count - 1];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchSearchViewModel-EditItem", exp);
            }
        }
        /// <summary>
        /// Same upward step as AddNew. An empty List leaves the selection unchanged and sets index
        /// to -1.
        /// </summary>
        override protected void SelectUpItem(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = List.Count - 1;
                    _paramter = parameter;
                    SelectedItem = List.LastOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (index - 1 < List.Count && index - 1 >= 0)
                    {
                        index = index - 1;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        index = List.Count - 1;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[List.Count - 1];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchSearchViewModel-EditItem", exp);
            }
        }

        /// <summary>
        /// The parameter is ignored. The reload always uses the stored partner, receipt type and
        /// search text.
        /// </summary>
        override protected void RefreshList(object parameter)
        {
            try
            {
                log.Debug("Refresh " + ItemName + " list");
                Service = this;

                Filter = GetSortData();
                GetRecordsBy(0, 10, Filter);
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-RefreshList", exp);
            }
        }

        /// <summary>
        /// The SearchText timer calls this on a thread-pool thread with the typed text. Assigning
        /// Filter is what reloads List, through its setter.
        /// </summary>
        override protected void FilterItems(object parameter)
        {
            try
            {
                string searchText = parameter?.ToString();
                _searchText = searchText;
                Filter = GetSortData();
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-FilterItem", exp);
            }
        }

        /// <summary>
        /// Maps the selected row back to its transaction head and picks an editor by the head's
        /// kind. Sales and purchases get the transaction editor, heads with a reference receipt get
        /// the payment editor, and any other head gets the party payment editor. Any exception,
        /// including a null SelectedItem or an unknown receipt type, is logged and answered with a
        /// notification asking for a restart.
        /// </summary>
        override protected void OpenEditWindow(object parameter)
        {
            try
            {
                log.Debug("Edit " + ItemName + " button");
                EditItemModel<TransactionHeadListEntity> ETVM;
                TransactionType _transactionTypeCurrent = (TransactionType)Enum.Parse(typeof(TransactionType), _selRefReceiptType);
                var Item = new TransactionHeadListEntity();
                // Selecting the "None" row gives no head. Item is then null, and nothing is opened.
                Item = _manageTransactions.ListHead(SelectedItem.ReceiptNumber, _transactionTypeCurrent).FirstOrDefault();
                if (Item == null) return;
                if (Item.Head.TransactionType == TransactionType.Sale ||
                    Item.Head.TransactionType == TransactionType.Purchase)
                {
                    ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, false, ItemName, Item.Head.TransactionType);
                }
                else if (Item.Head.ReferenceReceiptNumber != null)
                {
                    // This view model is built directly, not through the service provider, so its
                    // dependencies are passed in by hand. _manageBatchNumbers is the one injected
                    // through this class's constructor.
                    ETVM = new EditPaymentTransactionViewModel(Item,
                   false,
                   ItemName, Item.Head.TransactionType, _managePartner,
                    _manageCompanyInformation,
                    _manageProducts,
                    _manageTransactions,
                    _manageLogin,
                    _manageBatchNumbers, _serviceProvider);
                    ETVM.WindowState = System.Windows.WindowState.Normal;
                }
                else
                {
                    ETVM = ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider, Item,
                   false,
                   ItemName, Item.Head.TransactionType);
                    ETVM.WindowState = System.Windows.WindowState.Normal;
                }
                EditItemView(parameter, Item, ETVM);
            }
            catch (Exception exp)
            {
                StackTrace st = new StackTrace(exp, true);
                var frame = st.GetFrame(0);
                var line = frame.GetFileLineNumber();
                log.Error("TransactionsViewModel-EditItem", exp);
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }

        /// <summary>
        /// Shows the editor modally. Only after a save does it announce the head id, the date in
        /// the current culture's short date pattern and the partner name, and then reload. It has
        /// no try of its own, so a failure here reaches OpenEditWindow's catch.
        /// </summary>
        private void EditItemView(object parameter, TransactionHeadListEntity Item, EditItemModel<TransactionHeadListEntity> ETVM)
        {
            var EIW = new EditItemWindow()
            {
                DataContext = ETVM
            };
            CommonAldavel.TopMostWindow(EIW);
            EIW.ShowDialog();
            if (ETVM.SaveEdit)
            {
                Item = ETVM.Item;
                NotificationProvider.Info("Transaction saved", $"Id: {Item.Head.Id}\nDate: {Item.Head.Date.ToString("d")}\nPartner name: {Item.Partner.Name}");
                // RefreshList ignores its argument, so this reloads the same partner's open
                // invoices.
                RefreshList(parameter);
            }
        }

        override protected void OpenAddWindow(object parameter)
        {
        }

        #endregion Methods

        #region SearchText
        private string _searchText;
        Timer _timerSearch;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                try
                {
                    // The typed value is passed as the timer's state, so FilterItems receives the
                    // text as it was when this timer was armed, not any later value.
                    _timerSearch?.Dispose();
                    _timerSearch = new Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                    _timerSearch.Change(1000, Timeout.Infinite);
                    SetProperty(ref _searchText, value);
                }
                catch (Exception exp)
                {
                    log.Error("InventoryViewModel-SearchText", exp);
                }
            }
        }

        /// <summary>
        /// Replaces a null _searchText with an empty string in the field itself, then builds a sort
        /// by Name ascending that carries this text.
        /// </summary>
        SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            SortData sortDesciption = new SortData("Name", ListSortDirection.Ascending, _searchText);
            return sortDesciption;
        }
        #endregion
        #region ShowItemList
        /// <summary>
        /// Closes straight away, without a two-step back action. A parameter that is not a Window
        /// makes 'as' yield null and the call throw, with no try to catch it.
        /// </summary>
        override protected bool Close(object parameter)
        {
            (parameter as Window).Close();
            return true;

        }

        #endregion
        /// <summary>
        /// Returns 1 whatever List holds, and the sort data built first does not change that. Only
        /// an exception gives 0.
        /// </summary>
        public int GetTotalCount()
        {
            try
            {
                SortData sortData = GetSortData();
                return 1;
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-GetTotalCount", exp);
                return 0;
            }
        }

        /// <summary>
        /// Fills List with every open transaction of the partner and returns an empty collection;
        /// the query does not use startingIndex or numberOfRecords. Example: heads R1 Paid, R2
        /// Unpaid and R3 Partial_Paid give the rows R2 and R3, followed by "None" with a bill
        /// amount of 0. On any error, List keeps its previous rows.
        /// </summary>
        public ICollection<dynamic> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                bool isCustomer = false;
                bool isDealer = false;
                TransactionType curTransactionType = (TransactionType)Enum.Parse(typeof(TransactionType), _selRefReceiptType);
                IsCustomer(curTransactionType, ref isCustomer, ref isDealer);

                List<TransactionHeadListEntity> listTransactionHeads = _manageTransactions.ListHead(_partnerId, curTransactionType, sortData, GetGSTInvoice);
                List<InvoiceListEntity> list = new List<InvoiceListEntity>();
                foreach (TransactionHeadListEntity item in listTransactionHeads)
                {
                    if (item.Head.TransactionStatus == TransactionStatus.Unpaid ||
                       item.Head.TransactionStatus == TransactionStatus.Partial_Paid)
                    {
                        list.Add(new InvoiceListEntity { ReceiptNumber = item.Head.ReceiptNumber, InvoiceNumber = GetInvoiceNumber(item), BillAmount = item.Head.TotalPrice });
                    }
                }

                // The "None" row is appended last every time, so a load that reaches this line
                // never leaves List empty.
                list.Add(new InvoiceListEntity { ReceiptNumber = "None", InvoiceNumber = "None", BillAmount = 0 });
                List = list;
                return new List<dynamic>();
            }
            catch (Exception exp)
            {
                log.Error("InvoiceSearchViewModel-GetRecordsBy", exp);
                return new List<dynamic>();
            }
        }

        /// <summary>
        /// Purchases show the supplier's invoice number and fall back to the receipt number when
        /// that is empty; every other type shows the receipt number. Example: a purchase with
        /// receipt P7 and no invoice number shows P7.
        /// </summary>
        private static string GetInvoiceNumber(TransactionHeadListEntity item)
        {
            if (item.Head.TransactionType == TransactionType.Purchase)
            {
                if (string.IsNullOrEmpty(item.Head.InvoiceNumber))
                {
                    return item.Head.ReceiptNumber;
                }
                else
                {
                    return item.Head.InvoiceNumber;
                }
            }
            else if (item.Head.TransactionType != TransactionType.Purchase)
            {
                return item.Head.ReceiptNumber;
            }
            else
            {
                return item.Head.InvoiceNumber;
            }
        }

        /// <summary>
        /// Only ever sets a flag to true: Sale marks a customer and any other type marks a dealer.
        /// The caller must therefore start both flags at false.
        /// </summary>
        private void IsCustomer(TransactionType transactionType, ref bool isCustomer, ref bool isDealer)
        {
            if (transactionType == TransactionType.Sale)
            {
                isCustomer = true;
                return;
            }
            isDealer = true;
        }
    }
}
