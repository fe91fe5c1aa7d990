/*
 * Backs a party transaction summary screen. It keeps receivable and payable balance lists per
 * partner, the filters that select them, and actions that print those balances or export them as
 * HTML and PDF. Changing the payment mode, account type, dates, partner type or search text
 * rebuilds the two SortData filters. GetRecordsBy, the paging entry point, then loads a page for
 * whichever column name its SortData carries and recomputes the rounded receivable or payable
 * total. The loaded rows are kept in List, _listReceivable and _listPayable, and the print, PDF
 * and details commands read them later, so those commands act on whatever was loaded last. Invoice
 * output renders HTML templates from the application's Templates folder into the temp path, then
 * either converts them to PDF in the report folder or merges them into one printable page.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using GSTRAPI;
using Html2Pdf;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.GenerateHtml;
using Aldavel.Model;
using Aldavel.Model.ViewModelBase;
using Aldavel.Service;
using Aldavel.ViewModel;
using Product = Aldavel.Model.ViewModelBase.Product;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Acts both as the list model for TransactionHeadListEntity rows and as its own paging service
    /// (Service is set to this), implementing IPageControlContract through GetTotalCount and
    /// GetRecordsBy.
    /// </summary>
    public class PartnerTransactionsViewModel : ListModel<TransactionHeadListEntity>, IPageControlContract
    {
        private readonly ICommonFuncDI _commonFuncDI;
        private readonly IManagePartners _managePartner;
        private readonly IManageCompanyInformation _manageCompanyInformation;
        private readonly IManageProducts _manageProducts;
        private readonly IManageTransactions _manageTransactions;
        private readonly IManageLogin _manageLogin;
        private readonly IManageTransactionSetting _manageTransactionSetting;
        private readonly IManageBatchNumbers _manageBatchNumbers;
        private readonly IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private readonly IFileConfig _fileConfig;
        private readonly IServiceProvider _serviceProvider;

        public ICommand _submitCommand;
        private string _selPaymentMode;
        private List<string> _paymentModesClc;
        private List<string> _partnerTypeList;
        /// <summary>
        /// Rows of the last receivable page with ListVariable of zero or more; CheckChangeForAll
        /// toggles the PDF flag only on these rows.
        /// </summary>
        private ObservableCollection<TransactionHeadListEntity> _transactionHeadListEntities;
        private decimal _receivableAmount;
        private decimal _payableAmount;
        /// <summary>
        /// Filled only by the non-Mandi payable branch of GetList; the Mandi path never assigns it.
        /// </summary>
        private ObservableCollection<TransactionHeadListEntity> _transactionHeadListPayableEntities;
        private ICommand _isCheckedAllCommand;
        /// <summary>
        /// Select-all toggle state. It flips on each command call whatever the rows' current flags
        /// are, so rows checked by hand do not affect it.
        /// </summary>
        private bool _isChecked;
        private string _selectPartnerType;
        private bool _showPartyTypeList;
        public DateTime _fromDate;
        private bool _isDateRangeButtonVisible;
        private bool _isGeneratePdfButtonVisible;
        /// <summary>
        /// One-shot debounce timer for SearchText, replaced and disposed on every keystroke.
        /// </summary>
        private Timer _timerSearch;
        private decimal _totalTransactions;
        /// <summary>
        /// Starts one day ahead until the constructor assigns ToDate through its setter.
        /// </summary>
        public DateTime _toDate = DateTime.Now.AddDays(1);
        public decimal _totalSale;
        public decimal _totalPurchase;
        private string _searchText = string.Empty;
        /// <summary>
        /// Both filters start as receivable-column SortData. GetSortDataForReceivable and
        /// GetSortDataForPayable replace them on every refresh, search or partner type change.
        /// </summary>
        private object _filterReceivable = new SortData("Receivable", ListSortDirection.Ascending, null);
        private object _filterPayable = new SortData("Receivable", ListSortDirection.Ascending, null);
        /// <summary>
        /// Paging window last requested through GetRecordsBy; PrintBalanceSheet reuses it to fetch
        /// the same slice.
        /// </summary>
        private int _startingIndex;
        /// <summary>
        /// Page size used by PrintBalanceSheet. GetRecordsBy sets it to 1000 for Mandi stores and
        /// to the requested size otherwise.
        /// </summary>
        private int _numberOfRecords = 1000;
        private ICommand _detailsCommand;
        private ICommand _printBalanceSheetCommand;
        public ICommand _generatePDFCommand;
        public ICommand _printSelectedCommand;
        /// <summary>
        /// Template folder under Templates that the balance sheet, selected-invoice print and PDF
        /// actions use, with _selectedTemplate as the subfolder.
        /// </summary>
        private const string FOLDER_NAME = "MandiTemplates";
        private string _selectedTemplate = "sample1";
        private ICommand _printAllInvoicesCommand;
        /// <summary>
        /// Full receivable query result of the last load, including rows below zero that
        /// TransactionHeadListEntities does not show. Submit, PrintSelected, GeneratePDF and
        /// PrintAllInvoices read it, and PrintReceivableBills replaces it.
        /// </summary>
        private List<TransactionHeadListEntity> _listReceivable;
        /// <summary>
        /// Last payable query result. Submit falls back to it, and PrintReceivableBills both checks
        /// it and replaces it.
        /// </summary>
        private List<TransactionHeadListEntity> _listPayable;
        private ICommand _printReceivableBillsCommand;
        private List<string> _accountTypesClc;
        /// <summary>
        /// Starts as NonGST; ReadVisibility overrides it from role and store type when the settings
        /// file exists.
        /// </summary>
        private string _selAccountType = AccountType.NonGST.ToString();
        private bool _showAccountType;
        private decimal _generatePdfWidth;
        private string _totalTransactionText;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Order matters here. Initialize runs before the date range is set, so the refreshes it
        /// triggers through SelPaymentMode and SelAccountType build filters with a default
        /// FromDate. Each later setter call rebuilds them with the real values. Any exception is
        /// logged and swallowed, which leaves the instance partly initialized.
        /// </summary>
        public PartnerTransactionsViewModel(ICommonFuncDI commonFuncDI, IFileConfig fileConfig, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IGSTR1OfflineJsonService _gstr1OfflineJsonService, IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IServiceProvider serviceProvider)
        {
            try
            {
                _commonFuncDI = commonFuncDI;
                _fileConfig = fileConfig;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                _serviceProvider = serviceProvider;
                TableName = "Party transaction summary";
                Service = this;
                _manageTransactionSetting = manageTransactionSetting;
                Initialize();
                // Mandi stores show the PDF button at width 100; other stores hide it with width
                // 0. Both use the same range: from the first recorded transaction
                // (DateTime.MinValue when there is none) to now.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    IsDateRangeButtonVisible = true;
                    IsGeneratePdfButtonVisible = true;
                    GeneratePdfWidth = 100;
                    FromDate = Common.CommonInfo.FirstTransactionDate.GetValueOrDefault();
                    ToDate = DateTime.Now;
                }
                else
                {
                    FromDate = Common.CommonInfo.FirstTransactionDate.GetValueOrDefault();
                    ToDate = DateTime.Now;
                    IsDateRangeButtonVisible = true;
                    IsGeneratePdfButtonVisible = false;
                    GeneratePdfWidth = 0;
                }
                // Set after the dates, so this last filter rebuild sees the full range.
                SelectPartnerType = "Both";
                ShowPartyTypeList = false;
            }
            catch (Exception ex)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + "PartnerTransactionViewModel", ex);
            }
        }

        /// <summary>
        /// _selectPartnerType is written to its field directly, so Dealer is chosen without a
        /// filter rebuild. SelPaymentMode, and ReadVisibility when the settings file exists, go
        /// through setters that each call RefreshList.
        /// </summary>
        private void Initialize()
        {
            PartnerTypeList = new List<string>() { "Customer", "Dealer", "Both" };
            _selectPartnerType = PartnerTypeList[1];
            // Admins see the account type selector by default; ReadVisibility may hide it again.
            ShowAccountType = Common.CommonInfo.UserRole == RoleEnum.Admin;
            PaymentModesClc = CommonFunc.GetEnumValues(typeof(InvoiceType));
            SelPaymentMode = InvoiceType.All.ToString();
            ReadVisibility();
        }

        /// <summary>
        /// Always executable; Submit itself returns quietly when nothing is loaded.
        /// </summary>
        public ICommand SubmitCommand => _submitCommand ?? (_submitCommand = new RelayCommand(Submit, x => true));

        /// <summary>
        /// Opens details for the first loaded receivable row, or for the first payable row when no
        /// receivable rows are loaded. It does nothing when neither list has a row. It overwrites
        /// SelectedItem, so any row the user selected is replaced.
        /// </summary>
        private void Submit(object parameter)
        {
            if (_listReceivable != null && _listReceivable.Count > 0)
            {
                SelectedItem = _listReceivable.FirstOrDefault();
            }
            else
            {
                SelectedItem = _listPayable?.FirstOrDefault();
            }
            if (SelectedItem == null)
            {
                return;
            }
            Details(null);
        }

        /// <summary>
        /// Each change rebuilds both filters. The SortData builders parse the value into
        /// InvoiceType, and GetList passes showInvoices true only for All.
        /// </summary>
        public string SelPaymentMode
        {
            get => _selPaymentMode;
            set
            {
                SetProperty(ref _selPaymentMode, value);
                RefreshList("");
            }
        }

        public List<string> PaymentModesClc
        {
            get => _paymentModesClc;
            set => SetProperty(ref _paymentModesClc, value);
        }

        public List<string> PartnerTypeList
        {
            get => _partnerTypeList;
            set => SetProperty(ref _partnerTypeList, value);
        }

        public ObservableCollection<TransactionHeadListEntity> TransactionHeadListEntities
        {
            get => _transactionHeadListEntities;
            set => SetProperty(ref _transactionHeadListEntities, value);
        }

        public decimal ReceivableAmount
        {
            get => _receivableAmount;
            set => SetProperty(ref _receivableAmount, value);
        }

        public decimal PayableAmount
        {
            get => _payableAmount;
            set => SetProperty(ref _payableAmount, value);
        }

        public ObservableCollection<TransactionHeadListEntity> TransactionHeadListPayableEntities
        {
            get => _transactionHeadListPayableEntities;
            set => SetProperty(ref _transactionHeadListPayableEntities, value);
        }

        public ICommand IsCheckedAllCommand
        {
            get
            {
                return _isCheckedAllCommand ?? (_isCheckedAllCommand = new RelayCommand(new Action<object>(CheckChangeForAll), new Predicate<object>(x => true)));
            }
            set => SetProperty(ref _isCheckedAllCommand, value);
        }

        /// <summary>
        /// Requires TransactionHeadListEntities to be loaded. The first call sets IsGeneratePDF to
        /// true on every displayed receivable row, the next call clears it, and so on.
        /// </summary>
        private void CheckChangeForAll(object obj)
        {
            _isChecked = !_isChecked;
            foreach (var transactionHead in TransactionHeadListEntities)
            {
                transactionHead.IsGeneratePDF = _isChecked;
            }
        }

        /// <summary>
        /// The setter rebuilds both filters from the current search text, dates and payment mode.
        /// </summary>
        public string SelectPartnerType
        {
            get => _selectPartnerType;
            set
            {
                SetProperty(ref _selectPartnerType, value);
                FilterReceivable = GetSortDataForReceivable();
                FilterPayable = GetSortDataForPayable();
            }
        }

        public bool ShowPartyTypeList
        {
            get => _showPartyTypeList;
            set => SetProperty(ref _showPartyTypeList, value);
        }

        /// <summary>
        /// The value is normalized through CommonFunc before SetProperty, so bindings and filters
        /// see the adjusted time rather than the raw picker value. Both filters are then rebuilt.
        /// </summary>
        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                value = CommonFunc.GetDateTime1201AMForCurrentTime(value);
                SetProperty(ref _fromDate, value);
                RefreshList("");
            }
        }

        public bool IsDateRangeButtonVisible
        {
            get => _isDateRangeButtonVisible;
            set => SetProperty(ref _isDateRangeButtonVisible, value);
        }

        public bool IsGeneratePdfButtonVisible
        {
            get => _isGeneratePdfButtonVisible;
            set => SetProperty(ref _isGeneratePdfButtonVisible, value);
        }

        /// <summary>
        /// Normalized through CommonFunc like FromDate before storing, then both filters are
        /// rebuilt with the new upper bound.
        /// </summary>
        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                value = CommonFunc.GetDateTime1159PMForCurrentTime(value);
                SetProperty(ref _toDate, value);
                RefreshList("");
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Debounce: each keystroke replaces the pending one-shot timer. The search runs
                // 1000 ms after the last keystroke, on a thread-pool thread.
                try
                {
                    // Disposing the previous timer stops a callback that has not fired yet, so
                    // only the text typed last within a second gets searched.
                    _timerSearch?.Dispose();
                    // Created disarmed with this keystroke's text as its state, then armed by
                    // Change. The callback therefore receives this value even if _searchText
                    // changes later.
                    _timerSearch = new Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                    _timerSearch.Change(1000, Timeout.Infinite);
                    SetProperty(ref _searchText, value);
                }
                catch (Exception ex)
                {
                    log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(SearchText), ex);
                }
            }
        }

        public object FilterReceivable
        {
            get => _filterReceivable;
            set => SetProperty(ref _filterReceivable, value);
        }

        public object FilterPayable
        {
            get => _filterPayable;
            set => SetProperty(ref _filterPayable, value);
        }

        /// <summary>
        /// Timer callback. It writes _searchText directly, because the property setter would re-arm
        /// the timer, and rebuilds both filters from a thread-pool thread.
        /// </summary>
        private void FilterItems(object parameter)
        {
            _searchText = parameter?.ToString();
            FilterReceivable = GetSortDataForReceivable();
            FilterPayable = GetSortDataForPayable();
        }

        /// <summary>
        /// Builds the receivable filter: sorted by Name ascending, with lower-cased search text,
        /// the current date range, and ColumnName Receivable. GetList and
        /// CalculuateTotalTransaction use that column name to pick the receivable branch.
        /// </summary>
        private SortData GetSortDataForReceivable()
        {
            SortData sortData = new SortData("Name", ListSortDirection.Ascending, string.Empty)
            {
                SearchText = _searchText != null ? _searchText.ToLower() : _searchText,
                FromDate = _fromDate,
                ToDate = _toDate,
                ColumnName = "Receivable",
            };
            // TryParse ignores case. A payment mode that is not an InvoiceType name, including
            // null, leaves InvoiceType null. Example: "All" yields InvoiceType.All.
            if (Enum.TryParse(typeof(InvoiceType), _selPaymentMode, true, out _))
            {
                sortData.InvoiceType = (InvoiceType)Enum.Parse(typeof(InvoiceType), _selPaymentMode);
            }
            else
            {
                sortData.InvoiceType = null;
            }
            return sortData;
        }

        /// <summary>
        /// Same as GetSortDataForReceivable except for ColumnName Payable, which sends GetList to
        /// the payable branch.
        /// </summary>
        private SortData GetSortDataForPayable()
        {
            SortData sortData = new SortData("Name", ListSortDirection.Ascending, string.Empty)
            {
                SearchText = _searchText != null ? _searchText.ToLower() : _searchText,
                FromDate = _fromDate,
                ToDate = _toDate,
                ColumnName = "Payable"
            };
            if (Enum.TryParse(typeof(InvoiceType), _selPaymentMode, true, out _))
            {
                sortData.InvoiceType = (InvoiceType)Enum.Parse(typeof(InvoiceType), _selPaymentMode);
            }
            else
            {
                sortData.InvoiceType = null;
            }
            return sortData;
        }

        public PartnerTransactionsViewModel Service { get; set; }

        public decimal TotalTransactions
        {
            get => _totalTransactions;
            set => SetProperty(ref _totalTransactions, value);
        }

        /// <summary>
        /// Only rebuilds the two filter objects; rows are loaded when GetRecordsBy receives a
        /// SortData. Errors are logged, not rethrown.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug("Refresh list: " + TableName);
                FilterReceivable = GetSortDataForReceivable();
                FilterPayable = GetSortDataForPayable();
            }
            catch (Exception ex)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(RefreshList), ex);
            }
        }

        public decimal TotalSale
        {
            get => _totalSale;
            set => SetProperty(ref _totalSale, value);
        }

        public decimal TotalPurchase
        {
            get => _totalPurchase;
            set => SetProperty(ref _totalPurchase, value);
        }

        /// <summary>
        /// Re-queries every row (index 0, count int.MaxValue, invoices excluded) for the given
        /// filter, whatever the page size, and totals by sign. Receivable sums positive balances
        /// and payable sums negative ones, each rounded to 2 places. Example: balances 150.456, 30
        /// and -20 give ReceivableAmount 180.46 under the receivable filter and PayableAmount -20
        /// under the payable filter.
        /// </summary>
        private void CalculuateTotalTransaction(SortData sortData, int partnerId)
        {
            AccountType accountType = GetAccountType();
            List<TransactionHeadListEntity> list = _manageTransactions.ListPartnerTransactions(_searchText, 0, int.MaxValue, sortData, accountType, false);
            // These are cleared through the fields, so no change notification is raised for
            // TotalSale or TotalPurchase.
            _totalSale = 0;
            _totalPurchase = 0;
            if (sortData.ColumnName == "Receivable")
            {
                ReceivableAmount = Math.Round(list.Where(x => x.ListVariable > 0).Sum(x => x.ListVariable), 2);
            }
            else if (sortData.ColumnName == "Payable")
            {
                PayableAmount = Math.Round(list.Where(x => x.ListVariable < 0).Sum(x => x.ListVariable), 2);
            }
        }

        /// <summary>
        /// Sums ListVariable over the returned rows whose partner Id matches, and returns 0 when
        /// none match. GetMandiModel calls it with a filter that ends yesterday.
        /// </summary>
        private decimal GetPreviousBalance(SortData sortData, string partnerId)
        {
            List<TransactionHeadListEntity> list = ManageTransactionsMandi.GetPreviousBalance(sortData, partnerId);
            decimal stockInHand = 0;
            stockInHand += list.Where(x => x.Partner.Id == partnerId).Sum(x => x.ListVariable);
            return stockInHand;
        }

        /// <summary>
        /// Enabled only when the base class's ItemSelected accepts the command parameter.
        /// </summary>
        public ICommand DetailsCommand
        {
            get
            {
                try
                {
                    if (_detailsCommand == null)
                        _detailsCommand = new RelayCommand(Details, DetailsCanExecute);
                }
                catch (Exception ex)
                {
                    log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(DetailsCommand), ex);
                }
                return _detailsCommand;
            }
            set => SetProperty(ref _detailsCommand, value);
        }

        public ICommand PrintBalanceSheetCommand
        {
            get
            {
                try
                {
                    if (_printBalanceSheetCommand == null)
                        _printBalanceSheetCommand = new RelayCommand(PrintBalanceSheet, p => true);
                }
                catch (Exception ex)
                {
                    log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(DetailsCommand), ex);
                }
                return _printBalanceSheetCommand;
            }
            set => SetProperty(ref _printBalanceSheetCommand, value);
        }

        /// <summary>
        /// Widens the receivable filter to all dates up to now. It then queries the Mandi manager
        /// for both account types, using the paging window last seen by GetRecordsBy. It overwrites
        /// List, which GetRecordsBy also returns from.
        /// </summary>
        private void PrintBalanceSheet(object obj)
        {
            StringBuilder stringBuilder = new StringBuilder();
            var sortData = GetSortDataForReceivable();
            sortData.FromDate = DateTime.MinValue;
            sortData.ToDate = DateTime.Now;
            List = ManageTransactionsMandi.ListPartnerTransactions(_searchText, _startingIndex, _numberOfRecords, sortData, AccountType.Both, false);
            foreach (var transaction in List)
            {
                stringBuilder.Append("<tr>");
                stringBuilder.Append("<td>");
                stringBuilder.Append(transaction.Partner.Name);
                stringBuilder.Append("</td>");
                stringBuilder.Append("<td>");
                // One row per partner. Balances use Math.Round's default to-even rule at 2 places,
                // so 12.345 prints as 12.34.
                stringBuilder.Append(string.Format("{0:0.00}", (Math.Round(transaction.ListVariable, 2))));
                stringBuilder.Append("</td>");
                stringBuilder.Append("</tr>");
            }
            // Renders balancesheet.html from MandiTemplates/sample1 with these rows. No child
            // styles are passed, and [TotalTransaction] receives the current ReceivableAmount.
            ReplaceStaticText("balancesheet.html", FOLDER_NAME, _selectedTemplate, "", stringBuilder);
        }

        public ICommand GeneratePDFCommand
        {
            get
            {
                try
                {
                    if (_generatePDFCommand == null)
                        _generatePDFCommand = new RelayCommand(GeneratePDF, x => true);
                }
                catch (Exception ex)
                {
                    log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(GeneratePDFCommand), ex);
                }
                return _generatePDFCommand;
            }
            set => SetProperty(ref _generatePDFCommand, value);
        }

        public ICommand PrintSelectedCommand
        {
            get
            {
                try
                {
                    if (_printSelectedCommand == null)
                        _printSelectedCommand = new RelayCommand(PrintSelected, x => true);
                }
                catch (Exception ex)
                {
                    log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(PrintSelectedCommand), ex);
                }
                return _printSelectedCommand;
            }
            set => SetProperty(ref _printSelectedCommand, value);
        }

        /// <summary>
        /// Requires _listReceivable to be loaded and at least one receivable row checked. It then
        /// merges the checked invoices into the AllInvoices.html page from the
        /// MandiTemplates/sample1 folder.
        /// </summary>
        private void PrintSelected(object obj)
        {
            try
            {
                if (!_listReceivable.Any(x => x.IsGeneratePDF))
                {
                    NotificationProvider.Info("PrintSelected", "Please check atlease one item.");
                    return;
                }
                PrintAllInvoices(FOLDER_NAME, _selectedTemplate);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                NotificationProvider.Error("PDF", "Error in PDF Generation.");
            }
        }

        /// <summary>
        /// Shows the busy indicator, then writes one PDF per checked receivable row into the dated
        /// report folder. A failure on any row stops the loop; PDFs already written remain.
        /// </summary>
        private void GeneratePDF(object obj)
        {
            try
            {
                UiServices.SetBusyState();
                if (!_listReceivable.Any(x => x.IsGeneratePDF))
                {
                    NotificationProvider.Info("PrintSelected", "Please check atlease one item.");
                    return;
                }

                // Each checked partner is passed to GenerateInvoicePdf with PDF output switched on.
                foreach (var item in _listReceivable.Where(x => x.IsGeneratePDF))
                {
                    GenerateInvoicePdf(FOLDER_NAME, _selectedTemplate, item, true);
                }
                NotificationProvider.Info("PDF", "PDF Generated Successfully at ->." + _fileConfig.ReportFolderPath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                NotificationProvider.Error("PDF", "Error in PDF Generation.");
            }
        }

        public ICommand PrintAllInvoicesCommand
        {
            get => _printAllInvoicesCommand ??
                        (_printAllInvoicesCommand =
                            new RelayCommand(ExecutePrintAllInvoices, x => true));
            set => SetProperty(ref _printAllInvoicesCommand, value);
        }

        /// <summary>
        /// Same merge as PrintSelected, but AllInvoices.html is read from Templates/Invoices/PDF
        /// and nothing checks for a checked row first. With none checked, the page gets an empty
        /// table row.
        /// </summary>
        private void ExecutePrintAllInvoices(object obj)
        {
            try
            {
                var folderName = @"Invoices";
                var type = "PDF";
                PrintAllInvoices(folderName, type);
            }
            catch (Exception ex)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(PrintAllInvoicesCommand), ex);
            }
        }

        /// <summary>
        /// Lays out the checked invoices in an HTML table, two per row. Each invoice is rendered to
        /// HTML without PDF conversion and parsed as XML, and only its div with class invoice is
        /// kept. The style element is taken from the first invoice only, since every invoice here
        /// uses the same template.
        /// </summary>
        private void PrintAllInvoices(string folderName, string type)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("<tr>");
                var cnt = 0;
                XmlNode styleElement = null;
                foreach (var item in _listReceivable)
                {
                    if (item.IsGeneratePDF)
                    {
                        var filePath = GenerateInvoicePdf(FOLDER_NAME, _selectedTemplate, item, false);
                        var doc = new System.Xml.XmlDocument();
                        // Loads the rendered file as XML, so the template output must be
                        // well-formed markup. The next GenerateInvoicePdf call clears the temp
                        // folder, which is why the markup is copied into sb right away.
                        doc.Load(filePath);
                        if (cnt == 0)
                        {
                            styleElement = doc.DocumentElement.SelectSingleNode("//style");
                        }
                        var divinvoice = doc.DocumentElement.SelectSingleNode("//div[@class='invoice']")?.OuterXml ?? "";
                        sb.Append("<td>" + divinvoice + "</td>");
                        // Closes the row after every second cell. Example with three checked rows:
                        // cells 0 and 1 fill the first row, cnt 1 emits </tr><tr>, cell 2 sits
                        // alone in the second row, and the final </tr> closes it.
                        if (cnt % 2 == 1 && cnt != 0)
                        {
                            sb.Append("</tr><tr>");
                        }
                        cnt++;
                    }
                }

                var styles = styleElement?.OuterXml ?? "";
                sb.Append("</tr>");
                ReplaceStaticText("AllInvoices.html", folderName, type, styles, sb);
            }
            catch (Exception ex)
            {
                // Errors go to the user in a message box instead of the log.
                MessageBox.Show("PrintAllInvoices Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads fileName from the folder holding the template's invoice.html
        /// (BaseDirectory/Templates/folderName/type) and fills [Content], [ChildStyle] and
        /// [TotalTransaction]. The result is always written as TempAllInvoices.html in a freshly
        /// cleared temp folder. The template's supporting files are copied next to it, and the page
        /// goes to PrintHelpPage.
        /// </summary>
        private void ReplaceStaticText(string fileName, string folderName, string type, string styles, StringBuilder content)
        {
            string text = File.ReadAllText(Path.GetDirectoryName(GetTemplateFilePath(folderName, type)) + "//" + fileName);
            text = text.Replace("[Content]", content.ToString());
            text = text.Replace("[ChildStyle]", styles);
            text = text.Replace("[TotalTransaction]", ReceivableAmount.ToString());
            fileName = "TempAllInvoices.html";
            var tempPath = _commonFuncDI.GetTempPath();
            // Clearing removes earlier rendered invoices, so this must run only after all their
            // content has been read. The folder is recreated right after.
            ClearDirectory(tempPath);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            fileName = fileName.Replace(":", "").Replace(" ", "");
            var invoicePath = Path.Combine(tempPath, fileName);
            File.WriteAllText(invoicePath, text);
            // Runs after the write, so the page and its template assets end up in the same folder.
            CommonFunc.CopyTemplateFiles(invoicePath, @"Templates//" + folderName + "//" + type);
            _commonFuncDI.PrintHelpPage(invoicePath);
        }

        /// <summary>
        /// Deletes the folder and everything under it. Any failure, such as the folder not
        /// existing, is ignored.
        /// </summary>
        private void ClearDirectory(string tempPath)
        {
            try
            {
                Directory.Delete(tempPath, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Renders one partner's invoice to HTML in the cleared temp folder. When isConvertToPDF is
        /// true, it also converts the HTML to a PDF in the report folder's dated subfolder. It
        /// returns the HTML path either way, and PrintAllInvoices reads that path. Example: partner
        /// "Green: Leaf" gives "Green:_Leaf", then "Green_Leaf", so the PDF is Green_Leaf.pdf.
        /// </summary>
        private string GenerateInvoicePdf(string folderName, string type, TransactionHeadListEntity transactionHeadListEntity, bool isConvertToPDF)
        {
            string receiptName = transactionHeadListEntity.Partner.Name.Replace(" ", "_");
            var tempPath = _commonFuncDI.GetTempPath();
            // Clearing the temp folder here deletes any HTML an earlier call produced.
            ClearDirectory(tempPath);
            receiptName = receiptName.Replace(":", "").Replace(" ", "");
            var invoiceHtmlTempPath = GenerateInvoice(receiptName, transactionHeadListEntity, folderName, type);
            // Output goes to a subfolder of the report folder named by today's date in
            // Constant.DATE_FORMAT, created on demand.
            var invoicePath = Path.Combine(_fileConfig.ReportFolderPath, DateTime.Now.ToString(Constant.DATE_FORMAT));
            if (!Directory.Exists(invoicePath))
            {
                Directory.CreateDirectory(invoicePath);
            }
            var pdfPath = Path.Combine(invoicePath, Path.ChangeExtension(receiptName, ".pdf"));
            if (isConvertToPDF)
            {
                GeneratePdf generatePdf = new GeneratePdf();
                // An existing PDF of the same name is removed before conversion, so the new output
                // replaces it.
                DeleteFile(pdfPath);
                generatePdf.GenerateToPdf(invoiceHtmlTempPath, pdfPath);
            }
            return invoiceHtmlTempPath;
        }

        /// <summary>
        /// Errors while checking or deleting the file are ignored.
        /// </summary>
        private static void DeleteFile(string pdfFilePath)
        {
            try
            {
                if (File.Exists(pdfFilePath))
                    File.Delete(pdfFilePath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Collects today's products and the partner's last payment, maps them into a MandiModel,
        /// and renders the folder's invoice.html to &lt;temp&gt;/&lt;fileName&gt;.html with the
        /// template's assets copied alongside. The date range is narrowed to the current day, so
        /// only today's items appear; the previous balance is computed separately, up to yesterday.
        /// </summary>
        private string GenerateInvoice(string fileName, TransactionHeadListEntity transactionHeadListEntity, string folderName = "InvoiceTemplates", string type = "sample1")
        {
            var sortData = GetSortDataForReceivable();
            sortData.FromDate = CommonFunc.GetDateTime1201AMForCurrentTime(DateTime.Now);
            sortData.ToDate = CommonFunc.GetDateTime1159PMForCurrentTime(DateTime.Now);
            List<TransactionBodyEntity> products = ManageTransactionsMandi.GetProducts(sortData, transactionHeadListEntity.Partner.Id);
            // Resets the sort direction to its default value, ListSortDirection.Ascending, before
            // asking for the last payment.
            sortData.ListSortDirection = default;
            TransactionHeadEntity lastPaymentHead = ManageTransactionsMandi.GetLastPayment(sortData, transactionHeadListEntity.Partner.Id);
            decimal lastPayment = 0;
            DateTime lastPaymentDate = DateTime.MinValue;
            // With no payment on record, lastPayment stays 0 and the date stays DateTime.MinValue,
            // which never matches today in GetMandiModel.
            if (lastPaymentHead != null)
            {
                lastPayment = lastPaymentHead.TotalPrice;
                lastPaymentDate = lastPaymentHead.Date;
            }
            List<Product> domainProducts = null;

            domainProducts = this.GetProducts(products);

            InvoiceGenerator invoiceGenerator = new InvoiceGenerator();
            MandiModel mandiModel = this.GetMandiModel(transactionHeadListEntity, domainProducts, lastPayment, lastPaymentDate);
            // Set again after GetMandiModel, which uses these values only to decide TodayPayment.
            mandiModel.LastPayment = lastPayment;
            mandiModel.LastPaymentDate = lastPaymentDate.ToString(Constant.DATE_FORMAT);
            var tempPath = _commonFuncDI.GetTempPath();
            tempPath = tempPath + "\\" + fileName + ".html";
            var templatePath = GetTemplateFilePath(folderName, type);
            invoiceGenerator.GenerateInvoice(templatePath, tempPath, mandiModel);
            CommonFunc.CopyTemplateFiles(tempPath, "Templates//" + folderName + "//" + type);
            return tempPath;
        }

        /// <summary>
        /// Maps transaction lines to template products according to the TransactionType of a fresh
        /// receivable filter, numbering added products from 1. When Quantity is not positive, the
        /// weight is shown with a Kg suffix: Quantity 0 and Weight 12.5 give "12.5 Kg". The Sale
        /// form shows free units after a plus, so Quantity 10 and Free 2 give "10+2". Commission is
        /// carried only for lines with NetRate 0; other lines get 0.
        /// </summary>
        private List<Product> GetProducts(List<TransactionBodyEntity> transactionBodyList)
        {
            int num = 1;
            SortData sortData = GetSortDataForReceivable();
            List<Product> domainProducts = new List<Product>();
            foreach (var transactionBody in transactionBodyList)
            {
                if (sortData.TransactionType == TransactionType.Purchase || sortData.TransactionType == TransactionType.Sale)
                {
                    domainProducts.Add(new Product()
                    {
                        SNumber = (num++).ToString(),
                        Name = transactionBody.ProductName,
                        BatchNumber = transactionBody.BatchNumber,
                        Quantity = (transactionBody.Quantity > 0 ? Convert.ToString(transactionBody.Quantity) : Convert.ToString(transactionBody.Weight) + " Kg"),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(transactionBody.Price), 2)),
                        Price = Convert.ToString(GetSumPrice(transactionBody)),
                        HSNCode = transactionBody.HSNCode,
                        Commission = transactionBody.NetRate == 0 ? transactionBody.Commission : 0m
                    });
                }
                if (sortData.TransactionType == TransactionType.Sale)
                {
                    domainProducts.Add(new Product()
                    {
                        SNumber = (num++).ToString(),
                        Name = transactionBody.ProductName,
                        BatchNumber = transactionBody.BatchNumber,
                        Quantity = (transactionBody.Quantity > 0 ? Convert.ToString(transactionBody.Quantity) + "+" + Convert.ToString(transactionBody.Free) : Convert.ToString(transactionBody.Weight) + " Kg"),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(transactionBody.Price), 2)),
                        Price = Convert.ToString(GetSumPrice(transactionBody)),
                        HSNCode = transactionBody.HSNCode,
                        Commission = transactionBody.NetRate == 0 ? transactionBody.Commission : 0m
                    });
                }
                // Sale returns get no serial number, batch or HSN code, and always show
                // Quantity+Free, even when Quantity is zero.
                if (sortData.TransactionType == TransactionType.SaleReturn)
                {
                    domainProducts.Add(new Product()
                    {
                        Name = transactionBody.ProductName,
                        Quantity = (Convert.ToString(transactionBody.Quantity) + "+" + Convert.ToString(transactionBody.Free)),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(transactionBody.Price), 2)),
                        Price = Convert.ToString(GetSumPrice(transactionBody))
                    });
                }

            }
            return domainProducts;
        }

        /// <summary>
        /// Line total rounded to 2 places. For Mandi stores, a non-zero NetRate is taken directly
        /// as the total. Otherwise, and for all other stores, it is Price times Quantity, or Price
        /// times Weight when Quantity is not positive. Example: Price 40, Quantity 0 and Weight 2.5
        /// give 100.00; NetRate 250.456 gives 250.46.
        /// </summary>
        private static decimal GetSumPrice(TransactionBodyEntity item)
        {
            decimal quantity = 0;
            decimal sum;
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                if (item.NetRate == 0)
                {
                    quantity = item.Quantity > 0 ? item.Quantity : item.Weight;
                    sum = Math.Round((item.Price * quantity), 2);
                }
                else
                {
                    sum = Math.Round((item.NetRate), 2);
                }
                return sum;
            }
            quantity = item.Quantity > 0 ? item.Quantity : item.Weight;
            return Math.Round((item.Price * quantity), 2);
        }

        /// <summary>
        /// Path of the template's invoice.html under the application's base directory;
        /// ReplaceStaticText takes its directory to find sibling templates.
        /// </summary>
        private static string GetTemplateFilePath(string folderName, string type)
        {
            var invoicePath = AppDomain.CurrentDomain.BaseDirectory + @"Templates//" + folderName + "//" + type + "//invoice.html";
            return invoicePath;
        }

        /// <summary>
        /// Sums product prices by parsing the Price strings back to decimals, and computes each
        /// product's commission as Price × Commission / 100, rounded to 2 places. GrandTotal is
        /// overwritten with SumPrice + Commission, and the previous balance covers everything up to
        /// the end of yesterday. Example: prices 100 and 200 with 5% commission on the first give
        /// Commission 5 and GrandTotal 305; a previous balance of 50 and a 100 payment today give
        /// NetBalance 255.
        /// </summary>
        private MandiModel GetMandiModel(TransactionHeadListEntity item, IEnumerable<Product> products, decimal lastPayment, DateTime lastPaymentDate)
        {
            var viewModel = new MandiModel()
            {
                StoreName = Common.CommonInfo.StoreName,
                InvoiceDate = DateTime.Now.ToString(Constant.DATE_FORMAT),
                ClientName = item.Partner.Name,
                Products = products,
                SumPrice = products.Sum(x => Convert.ToDecimal(x.Price)),
                Commission = products.Sum(x => Math.Round(Convert.ToDecimal(x.Price) * (x.Commission ?? 0) / 100, 2)),
                GrandTotal = item.ListVariable
            };
            viewModel.GrandTotal = viewModel.SumPrice + viewModel.Commission;
            var sortData = GetSortDataForReceivable();
            sortData.ToDate = CommonFunc.GetDateTime1159PMForCurrentTime(DateTime.Now.AddDays(-1));
            viewModel.PreviousBalance = GetPreviousBalance(sortData, item.Partner.Id);
            viewModel.TodayPayment = 0;
            // Compares calendar day, month and year, so a payment at any time today counts.
            if (DateTime.Now.Day == lastPaymentDate.Day && DateTime.Now.Month == lastPaymentDate.Month && DateTime.Now.Year == lastPaymentDate.Year)
            {
                viewModel.TodayPayment = lastPayment;
            }
            viewModel.NetBalance = (viewModel.GrandTotal + viewModel.PreviousBalance) - viewModel.TodayPayment;
            return viewModel;
        }

        private bool DetailsCanExecute(object parameter)
        {
            return ItemSelected(parameter);
        }

        /// <summary>
        /// Needs SelectedItem. The partner's Id, Customer and Supplier values, the current
        /// receivable filter and the account type are passed as extra constructor arguments to a
        /// PartnerTransactionsDetailsViewModel created through ActivatorUtilities. The view model
        /// is then shown in a centered, non-modal window.
        /// </summary>
        private void Details(object parameter)
        {
            AccountType accountType = GetAccountType();
            log.Debug(TableName + " - details button");
            var viewmodel = ActivatorUtilities.CreateInstance<PartnerTransactionsDetailsViewModel>(_serviceProvider, new object[]
            {
                SelectedItem.Partner.Id,
                SelectedItem.Partner.Customer,
                SelectedItem.Partner.Supplier,
                GetSortDataForReceivable(),
                accountType
            });
            ListDetailsWindow detailsWindow = new ListDetailsWindow();
            detailsWindow.DataContext = viewmodel;
            detailsWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            CommonAldavel.TopMostWindow(detailsWindow, null);
            detailsWindow.Show();
        }

        /// <summary>
        /// Waits 100 ms, then returns the partner transaction count from the transaction manager.
        /// On error it logs and returns 0.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                await Task.Delay(100);
                return _manageTransactions.ListPartnerTransactionsCount();
            }
            catch (Exception ex)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(GetTotalCount), ex);
                return 0;
            }
        }

        /// <summary>
        /// Paging entry point. It remembers the window for PrintBalanceSheet, loads the page into
        /// List through GetList, then recomputes the matching total with a full query. sortData
        /// must be a SortData; any other type, like any other failure, is logged and yields an
        /// empty page.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                _startingIndex = startingIndex;
                // Mandi stores record 1000 for later balance sheet prints, but the current page
                // still uses the requested numberOfRecords.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    _numberOfRecords = 1000;
                }
                else
                {
                    _numberOfRecords = numberOfRecords;
                }
                SortData sortData1 = (SortData)sortData;
                GetList(startingIndex, numberOfRecords, sortData1);
                CalculuateTotalTransaction(sortData1, 0);
                // Returns a new list of the rows in List, which GetList has just replaced; it is
                // empty for the Mandi payable filter.
                return List.ToList<object>();
            }
            catch (Exception e)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + nameof(GetRecordsBy), e);
                return new List<object>();
            }
        }

        /// <summary>
        /// Picks the data source by store type and filter column. Receivable loads keep the full
        /// result in _listReceivable but display only rows with ListVariable of zero or more.
        /// Non-Mandi payable loads display every row and keep them in _listPayable. Mandi payable
        /// loads set List to an empty list and leave the payable collection unchanged.
        /// </summary>
        private void GetList(int startingIndex, int numberOfRecords, SortData filter)
        {
            var accountType = GetAccountType();
            // Invoices are included only when the payment mode is All; the Mandi query always
            // excludes them.
            bool showInvoices = _selPaymentMode == InvoiceType.All.ToString() ? true : false;
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                if (filter.ColumnName == "Receivable")
                {
                    List = ManageTransactionsMandi.ListPartnerTransactions(_searchText, startingIndex, numberOfRecords, filter, accountType, false);
                    TransactionHeadListEntities = CommonFunc.ConvertListToObservableCollection(List.Where(x => x.ListVariable >= 0));
                    _listReceivable = List;
                }
                else
                {
                    List = new List<TransactionHeadListEntity>();
                }
            }
            else if (filter.ColumnName == "Receivable")
            {
                List = _manageTransactions.ListPartnerTransactions(_searchText, startingIndex, numberOfRecords, filter, accountType, showInvoices);
                TransactionHeadListEntities = CommonFunc.ConvertListToObservableCollection(List.Where(x => x.ListVariable >= 0));
                _listReceivable = List;
            }
            else
            {
                List = _manageTransactions.ListPartnerTransactions(_searchText, startingIndex, numberOfRecords, filter, accountType, showInvoices);
                TransactionHeadListPayableEntities = CommonFunc.ConvertListToObservableCollection(List);
                _listPayable = List;
            }
        }

        public ICommand PrintReceivableBillsCommand
        {
            get
            {
                return _printReceivableBillsCommand ?? 
                      (_printReceivableBillsCommand = new RelayCommand(PrintReceivableBills, x => true));
            }
            set => SetProperty(ref _printReceivableBillsCommand, value);
        }

        /// <summary>
        /// Builds a ledger page of all NonGST receivable and payable balances, whatever the account
        /// type selector shows. It writes the page to Ledger.html in the report folder, overwriting
        /// any earlier one, and prints it.
        /// </summary>
        private void PrintReceivableBills(object obj)
        {
            try
            {
                var sortData = GetSortDataForReceivable();
                // Re-queries all receivable rows. The empty check below uses this fresh list
                // together with whatever _listPayable held from the last load, which is replaced
                // only further down.
                _listReceivable = _manageTransactions.ListPartnerTransactions(_searchText, 0, int.MaxValue, sortData, AccountType.NonGST, false);
                if ((_listReceivable == null || !_listReceivable.Any()) && (_listPayable == null || !_listPayable.Any()))
                {
                    NotificationProvider.Info("Report", "No receivable or payable bills found.");
                    return;
                }
                // The template comes from Templates/Reports under the base directory; if it is
                // missing, the user is told and nothing is written.
                string templatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Reports", "ReceivableBillsReportTemplate.html");
                if (!File.Exists(templatePath))
                {
                    NotificationProvider.Error("Report", "Template file not found: " + templatePath);
                    return;
                }
                string htmlContent = File.ReadAllText(templatePath);
                
                htmlContent = htmlContent.Replace("[StoreName]", Common.CommonInfo.StoreName);
                htmlContent = htmlContent.Replace("[StoreMobileNumber]", Common.CommonInfo.StoreMobileNumber);
                htmlContent = htmlContent.Replace("[StoreEmail]", Common.CommonInfo.StoreEmail);
                htmlContent = htmlContent.Replace("[ReportDate]", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                htmlContent = htmlContent.Replace("[StoreAddressLine1]", Common.CommonInfo.StoreAddress);
                StringBuilder receivableBills = new StringBuilder();
                decimal totalReceivable = 0;
                if (_listReceivable != null && _listReceivable.Any())
                {
                    // Every receivable row is listed, zeros included. The total is summed
                    // unrounded and rounded once: 100.5 and 49.499 total 149.999, printed as
                    // 150.00.
                    foreach (var bill in _listReceivable)
                    {
                        receivableBills.Append("<tr>");
                        receivableBills.Append("<td>" + bill.Partner.Name + "</td>");
                        receivableBills.Append("<td>" + string.Format("{0:0.00}", Math.Round(bill.ListVariable, 2)) + "</td>");
                        receivableBills.Append("</tr>");
                        
                        totalReceivable += bill.ListVariable;
                    }
                    receivableBills.Append("<tr class='total'><td>Total</td><td>" + string.Format("{0:0.00}", Math.Round(totalReceivable, 2)) + "</td></tr>");
                }
                else
                {
                    receivableBills.Append("<tr><td colspan='2'>No receivable bills found</td></tr>");
                }
                sortData = GetSortDataForPayable();
                _listPayable = _manageTransactions.ListPartnerTransactions(_searchText, 0, int.MaxValue, sortData, AccountType.NonGST, false);
                StringBuilder payableBills = new StringBuilder();
                decimal totalPayable = 0;
                if (_listPayable != null && _listPayable.Any())
                {
                    foreach (var bill in _listPayable)
                    {
                        // Payable rows with a zero balance are skipped, so they add neither a row
                        // nor an amount to the total.
                        if (bill.ListVariable == 0)
                        {
                            continue; 
                        }
                        payableBills.Append("<tr>");
                        payableBills.Append("<td>" + bill.Partner.Name + "</td>");
                        payableBills.Append("<td>" + string.Format("{0:0.00}", Math.Round(bill.ListVariable, 2)) + "</td>");
                        payableBills.Append("</tr>");
                        totalPayable += bill.ListVariable;
                    }
                    payableBills.Append("<tr class='total'><td>Total</td><td>" + string.Format("{0:0.00}", Math.Round(totalPayable, 2)) + "</td></tr>");
                }
                else
                {
                    payableBills.Append("<tr><td colspan='2'>No payable bills found</td></tr>");
                }
                htmlContent = htmlContent.Replace("[ReceivableContent]", receivableBills.ToString());
                htmlContent = htmlContent.Replace("[PayableContent]", payableBills.ToString());
                var tempPath = _fileConfig.ReportFolderPath;
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string fileName = "Ledger.html";
                string filePath = Path.Combine(tempPath, fileName);
                File.WriteAllText(filePath, htmlContent);
                var printSection = new PrintSection();
                // The written file is passed through InvoiceGenerator as both template and output,
                // with an empty PrintSection, before printing.
                new InvoiceGenerator().GenerateInvoice(filePath, filePath, printSection);
                _commonFuncDI.PrintHelpPage(filePath);
            }
            catch (Exception ex)
            {
                log.Error(nameof(PartnerTransactionsViewModel) + "-" + "Ledger", ex);
                NotificationProvider.Error("Receivable/Payable Report", "Error generating report: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses the selected account type name; the parse is case-sensitive and throws on an
        /// unknown name. Only when nothing is selected does it fall back to NonGST for admins and
        /// GST for everyone else.
        /// </summary>
        private AccountType GetAccountType()
        {
            var accountType = AccountType.GST;
            if (!string.IsNullOrEmpty(_selAccountType))
            {
                accountType = (AccountType)Enum.Parse(typeof(AccountType), _selAccountType);
            }
            else if(Common.CommonInfo.UserRole == RoleEnum.Admin)
            {
                accountType = AccountType.NonGST;
            }
            else
            {
                accountType = AccountType.GST;
            }

            return accountType;
        }

        public List<string> AccountTypesClc
        {
            get {
                // Built lazily from the AccountType names on first read.
                if (_accountTypesClc == null)
                {
                    _accountTypesClc = CommonFunc.GetEnumValues(typeof(AccountType));
                }
                return _accountTypesClc;
            }
            set => SetProperty(ref _accountTypesClc, value);
        }

        public bool ShowAccountType
        {
            get => _showAccountType;
            set => SetProperty(ref _showAccountType, value);
        }

        public decimal GeneratePdfWidth
        {
            get => _generatePdfWidth;
            set => SetProperty(ref _generatePdfWidth, value);
        }

        public string TotalTransactionText
        {
            get => _totalTransactionText;
            set => SetProperty(ref _totalTransactionText, value);
        }

        /// <summary>
        /// Each change rebuilds both filters; GetList and CalculuateTotalTransaction read the value
        /// through GetAccountType.
        /// </summary>
        public string SelAccountType
        {
            get => _selAccountType;
            set
            {
                SetProperty(ref _selAccountType, value);

                RefreshList("");
            }
        }

        /// <summary>
        /// Applies the role and store type rules only when the store's settings file exists;
        /// otherwise the selector keeps its Initialize state and the NonGST default. Admins of
        /// non-Mandi stores see the selector, set to NonGST. Mandi admins get Both with the
        /// selector hidden. Other users are fixed to GST. The settings file must load as XML.
        /// </summary>
        private void ReadVisibility()
        {
            var file = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(file))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlNode partnerEdit = doc.SelectSingleNode(@"//PartyPaymentEdit");
            if (Common.CommonInfo.UserRole == RoleEnum.Admin)
            {
                if (Common.CommonInfo.StoreType != CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    ShowAccountType = true;
                    // Setting SelAccountType runs RefreshList, so the filters are rebuilt here as
                    // well.
                    SelAccountType = AccountType.NonGST.ToString();
                }
                else
                {
                    ShowAccountType = false;
                    SelAccountType = AccountType.Both.ToString();
                }
            }
            else
            {
                SelAccountType = AccountType.GST.ToString();
                ShowAccountType = false;
            }
        }
    }
}
