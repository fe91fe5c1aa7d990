/*
 * Shows expense transactions in a paged, filterable table and opens edit windows to create, change
 * or delete them. Paging, sorting, search, date-range and status inputs are all turned into one
 * SortData by GetSortData and stored in Filter. RefreshList and GetRecordsBy use Filter to reload
 * the current page into List, then CaluclateSum totals every matching row in the background.
 * New-item windows are modeless and take receipt numbers from a static counter that is shared
 * across instances and cleared whenever any such window closes. Edit windows are modal and
 * reselect the saved row after the list reloads.
 */
using System;
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using GSTRAPI;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using RelayCommand = Red_Inventory_Management.Model.RelayCommand;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;
using TelveVex.Tables.Interfaces;

namespace Red_Inventory_Management.ViewModel
{
    public class ExpenseTransactionsViewModel : TableModel<TransactionHeadListEntity>, IPageControlContract
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IServiceProvider _serviceProvider;
        private ICommonFuncDI _commonFuncDI;
        private IFileConfigGst _fileConfigGst;
        private CommonLib.IFileConfig _fileConfig;
        private ITransactionsViewModelHelper _transactionsViewModelHelper;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;

        public string _downloadText;
        private ICommand _downloadCommand;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private decimal _sum;
        private TransactionType _transactionType;
        private DateTime _fromDate;
        private DateTime _toDate;
        /// <summary>
        /// Last receipt number handed to a new-expense window. It is static, so every instance
        /// shares it. Null means the next window keeps the number its view model proposed.
        /// </summary>
        private static string currentReceiptNumberForExpense = null;
        /// <summary>
        /// The view model most recently created by GetExpenseViewObject. NewItemView compares
        /// against it to choose the window state.
        /// </summary>
        public Red_Inventory_Management.Model.EditItemModel<EntityLayer.TransactionHeadListEntity> PTVM;
        /// <summary>
        /// Starts as a date-descending sort with no search text. CaluclateSum reads this value as a
        /// SortData.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending, null);

        public bool _explorePanel = true;

        /// <summary>
        /// Sets only the three given dependencies, then initializes and creates the open-window
        /// list. Being private, it can be called only from inside this class.
        /// </summary>
        private ExpenseTransactionsViewModel(ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IServiceProvider serviceProvider)
        {
            try
            {
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                _serviceProvider = serviceProvider;
                // Runs before openWindowList is created, so any exception thrown in Initialize
                // skips that assignment and goes to the log.
                Initialize();
                this.openWindowList = new List<EditItemModel<TransactionHeadListEntity>>();
                ShowItemsSalePurchaseOnly = false;
                DownloadText = "Download Expense Report";
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(TransactionsViewModel), ex);
            }
        }

        /// <summary>
        /// Copies the base table's current FromDate and ToDate into the private range that
        /// GetSortData and DownloadReport read.
        /// </summary>
        private void Initialize()
        {
            _fromDate = FromDate;
            _toDate = ToDate;
            // Points Service at this instance, so bindings through Service reach the same object.
            Service = this;
        }

        /// <summary>
        /// Builds a new command on every read. Running it replaces Filter with the SortData it
        /// receives.
        /// </summary>
        public RelayCommand<SortData> SortCommand => new RelayCommand<SortData>(sort => { Filter = sort; });

        [Bindable(true)]
        public object Filter
        {
            get => filter;
            set => SetProperty(ref filter, value, nameof(Filter));
        }

        public string DownloadText
        {
            get => _downloadText;
            set => SetProperty(ref _downloadText, value, nameof(DownloadText));
        }

        /// <summary>
        /// Created lazily on the first read. Assigning a command through the setter replaces it.
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                // DownloadCanExecute decides whether the button is enabled, so an empty or missing
                // List disables the download.
                if (_downloadCommand == null) _downloadCommand = new RelayCommand(DownloadReport, DownloadCanExecute);
                return _downloadCommand;
            }
            set => SetProperty(ref _downloadCommand, value, nameof(DownloadCommand));
        }

        /// <summary>
        /// Passes every row that matches the current Filter to the helper and reports the result as
        /// a notification. Only the month and year of the end date go with the rows; for example,
        /// an end date in March sends month 3.
        /// </summary>
        public void DownloadReport(object parameter)
        {
            try
            {
                var monthPart = _toDate.Month;
                var yearPart = _toDate.Year;
                // The report loads every row matching the filter, from the first page onward.
                var reportList = _manageTransactions.ListHead(0,int.MaxValue,Filter,TransactionType);
                // The helper's task runs without being awaited. The success callback shows a
                // notification, and errors from the task are ignored by the empty onError. Only
                // exceptions thrown before the task starts reach the catch below.
                _transactionsViewModelHelper.DownloadReport(parameter, reportList,
                        _transactionType, monthPart, yearPart ).FireAndForget(
                    result =>
                    {
                        // On success, the text appended to the message is taken from result.Error.
                        // On failure, result.Error is shown as the error text.
                        if (result.Success)
                            NotificationProvider.Info("Aldavel", "Report downloaded at this path " + result.Error);
                        else
                            NotificationProvider.Error(Common.CommonInfo.Caption, result.Error);
                    }, onError => { });
            }
            catch (Exception)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption,
                    "Issue in generating report");
            }
        }

        /// <summary>
        /// Only the first body line is checked. A transaction whose lines use different slabs
        /// reports the slab of its first line, and a missing or empty body passes null to
        /// GetEnumDescription.
        /// </summary>
        private string GetGSTTaxSlab(string headId)
        {
            var listBody = _manageTransactions.ListBody(headId);
            var gstSlab = listBody?.FirstOrDefault()?.Product.GSTTaxSlab;
            return CommonFunc.GetEnumDescription(gstSlab);
        }


        /// <summary>
        /// A null List makes List?.Count &gt; 0 false, so this returns false both when List is null
        /// and when it is empty.
        /// </summary>
        public bool DownloadCanExecute(object parameter)
        {
            if (List?.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Self-reference that Initialize and RefreshList set to this.
        /// </summary>
        public ExpenseTransactionsViewModel Service { get; set; }

        public bool ExplorePanel
        {
            get => _explorePanel;
            set => SetProperty(ref _explorePanel, value, nameof(ExplorePanel));
        }

        public List<TransactionHeadListEntity> _transactionHeadListEntities =
            new List<TransactionHeadListEntity>();

        public ICommand TransEditCommand { get; set; }

        public ICommand TransDeleteCommand { get; set; }
        public ICommand TransPayCommand { get; set; }
        public ICommand TransPrintCommand { get; set; }
        public ICommand TransOnePrintCommand { get; set; }
        public ICommand SelItemCommand { get; set; }
        public ICommand ConvertToSaleCommand { get; set; }
        /// <summary>
        /// Only the delete, edit, pay and print commands are assigned in the constructor. These
        /// four stay null unless something outside sets them.
        /// </summary>
        public ICommand GeneratePDFCommand { get; set; }

        /// <summary>
        /// Main constructor: the base table gets the transaction type, and the remaining
        /// dependencies are stored for later calls. An exception is logged rather than rethrown, so
        /// a half-built instance can still be returned.
        /// </summary>
        public ExpenseTransactionsViewModel(IServiceProvider serviceProvider,
            TransactionType trnsactionType, ICommonFuncDI commonFuncDI,
            ITransactionsViewModelHelper transactionsViewModelHelper,
            IFileConfigGst fileConfigGst, CommonLib.IFileConfig fileConfig, IManagePartners managePartner,
            IManageCompanyInformation manageCompanyInformation,
            IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin,
            IManageTransactionSetting manageTransactionSetting) : base(trnsactionType)
        {
            try
            {
                _serviceProvider = serviceProvider;
                _transactionsViewModelHelper = transactionsViewModelHelper;
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                _fileConfig = fileConfig;
                _transactionType = trnsactionType;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                _manageTransactionSetting = manageTransactionSetting;
                // ItemName is the enum member's name, and TableName adds a suffix; for
                // TransactionType.Expense they become "Expense" and "Expense transactions".
                ItemName = _transactionType.ToString();
                TableName = trnsactionType + " transactions";
                DownloadText = "Download Expense Report";
                // Runs after the base constructor, so the base FromDate and ToDate are read here.
                Initialize();
                TransDeleteCommand = new RelayCommand(DeleteItem);
                TransEditCommand = new RelayCommand(EditItem);
                TransPayCommand = new RelayCommand(PayItem);
                TransPrintCommand = new RelayCommand(Print);
                ShowItemsSalePurchaseOnly = false;
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(TransactionsViewModel), ex);
            }
        }

        /// <summary>
        /// Total of TotalPrice over all rows that match the filter, not just the visible page.
        /// CaluclateSum sets it asynchronously, so it can lag behind List for a moment.
        /// </summary>
        public decimal Sum
        {
            get => _sum;
            set => SetProperty(ref _sum, value, nameof(Sum));
        }

        /// <summary>
        /// Set by the constructor and changed only by RefreshList when it is given a
        /// TransactionsViewModel.
        /// </summary>
        public TransactionType TransactionType => _transactionType;

        /// <summary>
        /// Stores the range and rebuilds Filter. It does not call RefreshList, so the rows reload
        /// only if something observing Filter reacts to the change.
        /// </summary>
        protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
            try
            {
                _fromDate = fromDate;
                _toDate = toDate;
                // GetSortData reads _fromDate and _toDate, so they must be assigned first.
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(FilterDateRange), ex);
            }
        }

        /// <summary>
        /// Deletes the clicked row, or the current selection when the parameter is null. It asks
        /// for confirmation first and reports the result. A missing selection or a wrong parameter
        /// type throws and is only logged.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter != null) SelectedItem = (TransactionHeadListEntity)parameter;
                // The date, receipt number, total and id are captured before removal because
                // RefreshList replaces List and may change SelectedItem.
                var date = SelectedItem.Head.Date.ToString("d");
                var receiptNo = SelectedItem.Head.ReceiptNumber;
                if (MessageBox.Show("Do You Want to Delete " + receiptNo + "?", "Confirm Delete",
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    log.Debug("Delete " + ItemName + " button");
                    var totalPrice = SelectedItem.Head.TotalPrice;
                    var id = SelectedItem.Head.Id;

                    // A false result shows the error below without refreshing, so the row stays
                    // visible.
                    var removed = _manageTransactions.RemoveTransaction(SelectedItem.Head);
                    if(removed)
                    {
                       
                        // Reloads with the same parameter, so a TransactionsViewModel passed in
                        // here also switches the transaction type.
                        RefreshList(parameter);
                        NotificationProvider.Info("Transaction deleted",
                            string.Format("Id: {0}\nDate: {1}\nDeposit name: {2}", id, date, totalPrice));
                    }
                    else
                    {
                        NotificationProvider.Error("Delete transaction error", "Unknown reason.");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(DeleteItem), ex);
            }
        }

        /// <summary>
        /// Flips ExplorePanel, then reloads the list with the same parameter.
        /// </summary>
        public void ChangeVisibility(object parameter)
        {
            try
            {
                if (ExplorePanel)
                    ExplorePanel = false;
                else
                    ExplorePanel = true;
                RefreshList(parameter);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "Visibility Changed", ex);
            }
        }

        private string _selectedSample;

        public string SelectedSample
        {
            get => _selectedSample;
            set => SetProperty(ref _selectedSample, value, nameof(SelectedSample));
        }

        public TransactionType TempTransactionType { get; set; }

        protected void Print(object parameter)
        {
        }

        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody { get; set; }

        /// <summary>
        /// Opens a modal edit window for the clicked row or the current selection. Any failure is
        /// logged and the user is told to restart.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null) SelectedItem = (TransactionHeadListEntity)parameter;
                log.Debug("Edit " + ItemName + " button");
                EditItemModel<TransactionHeadListEntity> ETVM;
                // The dialog works on a separate entity that EntityCloner fills from the selected
                // row, not on the row instance held in List.
                var Item = new TransactionHeadListEntity();
                EntityCloner.CloneProperties(SelectedItem, Item);
                // ActivatorUtilities takes these arguments for matching constructor parameters and
                // resolves the rest from _serviceProvider. The flag here is false, while NewCode
                // passes true.
                ETVM = ActivatorUtilities.CreateInstance<EditExpenseViewModel>(_serviceProvider, Item, false,
                    ItemName, Item.Head.TransactionType, _commonFuncDI, _fileConfigGst,_fileConfig);
                ETVM.WindowState = WindowState.Normal;
                EditItemView(parameter, Item, ETVM);
            }
            catch (Exception ex)
            {
                var line = new StackTrace(ex, true).GetFrame(0).GetFileLineNumber();
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(EditItem), ex);
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }

        /// <summary>
        /// True only for Purchase, Sale, Quotation and PurchaseOrder, so an Expense head gives
        /// false.
        /// </summary>
        private static bool IsGridMode(TransactionHeadListEntity Item)
        {
            return Item.Head.TransactionType == TransactionType.Purchase ||
                   Item.Head.TransactionType == TransactionType.Sale ||
                   Item.Head.TransactionType == TransactionType.Quotation ||
                   Item.Head.TransactionType == TransactionType.PurchaseOrder;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so the SaveEdit check sees the user's final
        /// choice.
        /// </summary>
        private void EditItemView(object parameter, TransactionHeadListEntity Item,
            EditItemModel<TransactionHeadListEntity> ETVM)
        {
            var EIV = new EditItemWindow
            {
                DataContext = ETVM
            };
            CommonAldavel.TopMostWindow(EIV);
            EIV.ShowDialog();
            if (ETVM.SaveEdit)
            {
                Item = ETVM.Item;
                NotificationProvider.Info("Transaction saved",
                    string.Format("Id: {0}\nDate: {1}\nPartner name: {2}", Item.Head.Id,
                        Item.Head.Date.ToString("d"), Item.Partner?.Name));
                RefreshList(parameter);
                // List holds only the current page. If the saved row is not on it, SelectedItem
                // stays unchanged; if several rows share the id, the last one wins.
                foreach (var listItem in List)
                    if (Item.Head.Id == listItem.Head.Id)
                        SelectedItem = listItem;
            }
        }

        /// <summary>
        /// Wraps NewCode so any exception thrown while preparing the new-item window is logged
        /// instead of escaping.
        /// </summary>
        protected override void NewItem(object parameter)
        {
            try
            {
                NewCode(parameter);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(NewItem), ex);
            }
        }

        /// <summary>
        /// Builds an unpaid head of the current type, dated now, then creates its expense view
        /// model. The receipt number is assigned before OnSave and OnClose are wired and the window
        /// is shown.
        /// </summary>
        private void NewCode(object parameter)
        {
            log.Debug("New " + ItemName + " button");
            EditItemModel<TransactionHeadListEntity> ETVM = null;
            var Item = new TransactionHeadListEntity();
            Item.Head = new TransactionHeadEntity();
            Item.Head.TransactionType = TransactionType;
            Item.Head.TransactionStatus = TransactionStatus.Unpaid;
            Item.Head.Date = DateTime.Now;
            Item.Head.InvoiceDate = DateTime.Now;

            // Stays null and is passed on as is; GetReceiptNumber never reads it.
            EditTransactionBaseViewModel editTransactionBaseViewModel = null;

            GetExpenseViewObject(out ETVM, Item,out var editTransactionViewModel);

            // Must follow the view model's creation, because the first window keeps the
            // ReceiptNumber its view model already holds.
            GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
            // OnSave reloads the list and selects the new row once it is stored.
            ETVM.OnSave += ETVM_OnSave;
            ETVM.OnClose += ETVM_OnClose;
            NewItemView(parameter, Item, ETVM);
        }

        private void ETVM_OnClose()
        {
           
        }

      
        /// <summary>
        /// Creates the expense editor with the new-item flag set. It also records that editor in
        /// PTVM, which NewItemView compares against.
        /// </summary>
        private void GetExpenseViewObject(out EditItemModel<TransactionHeadListEntity> ETVM,
            TransactionHeadListEntity Item, out EditExpenseViewModel editExpenseViewModel)
        {
            editExpenseViewModel = ActivatorUtilities.CreateInstance<EditExpenseViewModel>(_serviceProvider, Item, true,
                    ItemName, TransactionType, _commonFuncDI, _fileConfigGst, _fileConfig);

            ETVM = editExpenseViewModel;
            PTVM = ETVM;
            ETVM.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Assigns a receipt number only when this table's type is Expense; for any other type the
        /// view model keeps its own number.
        /// </summary>
        private void GetReceiptNumber(EditExpenseViewModel editTransactionViewModel,
            EditTransactionBaseViewModel editTransactionBaseViewModel)
        {
            if (_transactionType == TransactionType.Expense)
            {
                GetReceiptNumberForExpense(editTransactionViewModel);
            }
            
        }

        
        /// <summary>
        /// The first window opened while the shared counter is null keeps its proposed number and
        /// seeds the counter. Each later window gets the counter incremented. For example, if the
        /// first window proposes R, the second gets IncreamentReceiptNumber(Expense, R) and the
        /// third gets the increment of that.
        /// </summary>
        private void GetReceiptNumberForExpense(EditExpenseViewModel editTransactionViewModel)
        {
            if (currentReceiptNumberForExpense == null)
                currentReceiptNumberForExpense = editTransactionViewModel.ReceiptNumber;
            else
            {
                editTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType.Expense,
                    currentReceiptNumberForExpense);
                currentReceiptNumberForExpense = editTransactionViewModel.ReceiptNumber;
            }
        }

        /// <summary>
        /// Picks the editor for the store type. The checks run in order and the first match wins:
        /// medical store, then the Dynamic store type compared by its description string, then the
        /// imperial screen, then the default editor.
        /// </summary>
        private void GetTransactionViewModelObject(out EditItemModel<TransactionHeadListEntity> ETVM,
            TransactionHeadListEntity Item, out EditTransactionViewModel editTransactionViewModel,
            out EditTransactionBaseViewModel editTransactionBaseViewModel)
        {
            // Both outputs start as null because each branch fills only the ones that fit its
            // editor.
            editTransactionViewModel = null;
            editTransactionBaseViewModel = null;
            if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType))
            {
                editTransactionViewModel = GetEditTransactionObject(Item);
                ETVM = editTransactionViewModel;
            }
            else if (Common.CommonInfo.StoreType ==
                     CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Dynamic))
            {
                // The Mandi editor is returned only through the base-typed output, so
                // editTransactionViewModel stays null in this branch.
                editTransactionBaseViewModel = GetEditTransactionMandiObject(Item);
                ETVM = editTransactionBaseViewModel;
            }
            else if (CommonFunc.IsImperialScreen())
            {
                // The same instance goes into both outputs, which compiles only because
                // EditTransactionViewModel derives from EditTransactionBaseViewModel.
                var etvModelNew = GetEditTransactionDynamicObject(Item);
                editTransactionViewModel = etvModelNew;
                editTransactionBaseViewModel = etvModelNew;
                ETVM = editTransactionBaseViewModel;
            }
            else
            {
                editTransactionViewModel = GetEditTransactionObject(Item);

                ETVM = editTransactionViewModel;
            }
        }

        /// <summary>
        /// Creates the editor with the new-item flag set, the table's ItemName and its
        /// TransactionType. The provider resolves the remaining parameters.
        /// </summary>
        private EditTransactionViewModel GetEditTransactionObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, true,
                ItemName, TransactionType);
        }

        private EditTransactionMandiViewModel GetEditTransactionMandiObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionMandiViewModel>(_serviceProvider, Item, true,
                ItemName, TransactionType);
        }

        private EditTransactionViewModel GetEditTransactionDynamicObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, true, ItemName,
                TransactionType);
        }

        /// <summary>
        /// Runs when a new-item window saves. The list is reloaded and the stored row selected,
        /// provided it lands on the current page.
        /// </summary>
        private void ETVM_OnSave(TransactionHeadListEntity Item)
        {
            // The "#.##" format drops trailing zeros and shows nothing for zero; for example,
            // 1234.50 gives "1234.5" and 0 gives an empty amount.
            NotificationProvider.Info("Transaction added",
                string.Format("Id: {0}\nDate: {1}\nAmount: {2}", Item.Head.Id, Item.Head.Date.ToString("d"),
                    Item.Head.TotalPrice.ToString("#.##")));
            RefreshList(null);
            if (List != null)
                foreach (var listItem in List)
                    if (Item.Head.Id == listItem.Head.Id)
                        SelectedItem = listItem;
        }

      

        /// <summary>
        /// Opens the new-item window without blocking, so several can be open at once. This is why
        /// the receipt counter is shared.
        /// </summary>
        private void NewItemView(object parameter, TransactionHeadListEntity Item,
            EditItemModel<TransactionHeadListEntity> ETVM)
        {
            // Sets the application's busy state before the window is built and shown.
            UiServices.SetBusyState();
            ETVM.WindowState = WindowState.Maximized;
            // GetExpenseViewObject always stores the new editor in PTVM, so on the NewCode path
            // the state set to Maximized just above is replaced by Normal.
            if (ETVM == PTVM) ETVM.WindowState = WindowState.Normal;
            var EIV = new EditItemWindow
            {
                DataContext = ETVM
            };
            // Closing any new-item window clears the shared receipt counter, even while other
            // new-item windows are still open.
            EIV.Closed += EIV_Closed;
            EIV.Show();
        }

        /// <summary>
        /// After this runs, the next new window keeps the receipt number its view model proposes
        /// instead of incrementing.
        /// </summary>
        private void EIV_Closed(object sender, EventArgs e)
        {
            currentReceiptNumberForExpense = null;
        }

        private bool _isFocusNewRow;
        private string _searchText;
        /// <summary>
        /// Page start that RefreshList reuses. It is updated by GetRecordsBy when the paging
        /// control asks for a page.
        /// </summary>
        private int _startingIndex = 0;
        /// <summary>
        /// Page size used by RefreshList until GetRecordsBy supplies one.
        /// </summary>
        private int _numberOfRecords = 3;

        /// <summary>
        /// Reloads the current page with a freshly built Filter and recomputes Sum. Errors,
        /// including an unknown status name, are logged and leave List as it was.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                // Only a TransactionsViewModel argument changes the type; any other argument is
                // ignored.
                if (parameter != null && parameter is TransactionsViewModel)
                {
                    TransactionsViewModel transactionsViewModel = parameter as TransactionsViewModel;
                    if (transactionsViewModel != null) _transactionType = transactionsViewModel.TransactionType;
                }

                log.Debug("Refresh " + ItemName + " list");
                 Service = this;
                 Filter = GetSortData();
                 // Negating Reset always gives it a new value, whatever it held before.
                 Reset = !Reset;
                // The query takes the TransactionType property, but GetSortData always writes
                // Expense into the SortData itself.
                List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);
                // Runs after List is replaced. Its total covers every matching row and arrives
                // later.
                CaluclateSum();
                VisibileItemsSalePurchaseOnly = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(RefreshList), ex);
            }
        }

        private string _selTransactionStatus;

        public string SelTransactionStatus
        {
            get => _selTransactionStatus;
            // Each assignment reloads the list, even when the value is unchanged.
            set
            {
                SetProperty(ref _selTransactionStatus, value, nameof(SelTransactionStatus));
                RefreshList(null);
            }
        }

        private List<EditItemModel<TransactionHeadListEntity>> openWindowList;
        private Visibility _visibileItemsSalePurchaseOnly;

        public Visibility VisibileItemsSalePurchaseOnly
        {
            get => _visibileItemsSalePurchaseOnly;
            set => SetProperty(ref _visibileItemsSalePurchaseOnly, value, nameof(VisibileItemsSalePurchaseOnly));
        }

        public bool IsFocusNewRow
        {
            get { return _isFocusNewRow; }
            set { SetProperty(ref _isFocusNewRow, value, nameof(IsFocusNewRow)); }
        }

        /// <summary>
        /// Stores the search text, rebuilds Filter and asks the base class to refresh the control.
        /// A null parameter clears the search.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                var searchText = parameter?.ToString();
                _searchText = searchText;
                Filter = GetSortData();
                
                RefreshUserControlList();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(FilterItems), ex);
            }
        }

        /// <summary>
        /// Builds the filter from the stored search text, date range and status. A null status
        /// means All. Otherwise spaces become underscores before Enum.Parse, so "A B" maps to
        /// member A_B. A name with no matching member throws ArgumentException to the caller.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData("Date", ListSortDirection.Descending, _searchText)
            {
                TransactionType = TransactionType.Expense,
                FromDate = _fromDate,
                ToDate = _toDate,
                TransactionStatus = _selTransactionStatus != null
                    ? (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_"))
                    : TransactionStatus.All
            };
        }

        /// <summary>
        /// Counts matching rows with a freshly built SortData rather than the stored Filter. It
        /// waits 100 ms first and returns 0 if anything fails.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                await Task.Delay(100);
                var sortData = GetSortData();
                return _manageTransactions.ListHeadCount(sortData, _transactionType);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(GetTotalCount), ex);
                return 0;
            }
        }

        /// <summary>
        /// Saves the requested page so RefreshList can repeat it, then loads the rows into List.
        /// The returned collection is always empty, so the rows reach the view only through List.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                List = _manageTransactions.ListHead(startingIndex, numberOfRecords, sortData, TransactionType);
                CaluclateSum();
                return new List<object>();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(GetRecordsBy), ex);
                return new List<object>();
            }
        }

        /// <summary>
        /// Loads every matching row in the background and sets Sum to the total of TotalPrice. A
        /// Date sort queries with DateTime and a ReceiptNumber sort with string. Any other column
        /// leaves Sum unchanged.
        /// </summary>
        private void CaluclateSum()
        {
            var sortData = Filter;
            List<TransactionHeadListEntity> listAll = null;
            // If Filter is not a SortData, the cast gives null and this line throws. RefreshList
            // and GetRecordsBy then catch and log the exception.
            if ((sortData as SortData).ColumnName == "Date")
            {
                // The task is not awaited, so Sum changes when the result arrives. Errors appear
                // as a notification rather than an exception.
                _manageTransactions.ListHead<DateTime>(0, int.MaxValue, sortData, TransactionType).FireAndForget(
                    result =>
                    {
                        listAll = result;
                        if (listAll != null) Sum = listAll.Select(x => x.Head.TotalPrice).Sum();
                    }, ex =>
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, ex.Message);
                    });
            }
            else if ((sortData as SortData).ColumnName == "ReceiptNumber")
            {
                // Same total as the Date branch, queried with string as the type argument for the
                // receipt-number sort.
                _manageTransactions.ListHead<string>(0, int.MaxValue, sortData, TransactionType).FireAndForget(
                    result =>
                    {
                        listAll = result;
                        if (listAll != null) Sum = listAll.Select(x => x.Head.TotalPrice).Sum();
                    }, ex =>
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, ex.Message);
                    });
            }
        }
    }
}
