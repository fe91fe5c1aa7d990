/*
 * Backs a paged, sortable list of transaction summary heads for one TransactionSummaryType, and
 * turns chosen rows into HTML pages and PDFs. The list is driven by Filter, a SortData that
 * GetSortData builds from the shared fields _sortColumnName, _searchText, _fromDate, _toDate and
 * _selTransactionStatus; every setter and filter method here applies a change by reassigning
 * Filter, and GetRecordsBy then loads the rows into List. Printing, single-row PDF and report
 * download share one pipeline: GetHtmlPath has an EditTransactionSummaryViewModel write each
 * document's HTML, GeneratePDF converts pages, and MergeHtmls or MargeMultiplePDF join them. New
 * and edited rows open in an EditItemWindow, and static fields carry the last issued receipt
 * number from one new-item window to the next until any such window closes.
 */
using Common;
using CommonLib;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using Html2Pdf;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Razorpay.Api;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelveVex.Tables.Interfaces;
using Aldavel.ViewModel.Tables.Edit;
using DevExpress.Mvvm;
using Aldavel.Utility;
using RelayCommand = Red_Inventory_Management.Model.RelayCommand;
using BusinessLayer;
using BusinessLayer.Interface;

namespace Red_Inventory_Management.ViewModel
{
    public partial class TransactionsSummaryViewModel : TableModel<TransactionSummaryHeadListEntity>, IPageControlContract
    {
        #region Declarations
        /// <summary>
        /// Logger named after the declaring type; most failures in this class are only logged here
        /// and are not rethrown.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public delegate void CancelDlg(TransactionType transactionType);
        public delegate void SaveDlg(TransactionType transactionType, bool isPaymentIn);
        public delegate void SaveExtDlg(TransactionType transactionType, bool isPaymentIn);
        public event SaveDlg OnSave;                                //Used to Warn the parent about saving the changes to transaction object
        public event SaveExtDlg OnSaveExt;                          //Used to Warn on the external forms which are opened from transaction summary
        public event SaveDlg OnClose;                               //Used to Warn the parent about closing the changes to transaction object

        /// <summary>
        /// Last receipt number handed out, one slot per kind of document. The slots are static, so
        /// every instance of this view model shares them, and EIV_Closed resets all four to null
        /// together.
        /// </summary>
        private static string currentReceiptNumberForSale = null;
        private static string currentReceiptNumberForPurchase = null;
        private static string currentReceiptNumberForPayment = null;
        private static string currentReceiptNumberForExpense = null;

        private ICommonFuncDI _commonFuncDI;
        private GSTRAPI.IFileConfigGst _fileConfigGst;
        private IFileConfig _fileConfig;
        private ITransactionsViewModelHelper _transactionsViewModelHelper;
        private GSTRAPI.IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        /// <summary>
        /// Read from the settings file by ReadVisibility; GenerateAllPDF uses it to choose between
        /// one merged PDF and one PDF per document.
        /// </summary>
        private bool _mergeAllInvoicesInGSTReport = false;
        /// <summary>
        /// GetSortData falls back to "Date" when this is null or empty, which is also the only
        /// column GetRecordsBy loads rows for.
        /// </summary>
        private string _sortColumnName;
        private ICommand _downloadCommand;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactionsSummary _manageTransactionsSummary;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;

        private bool _isEWayBill = false;

        private IServiceProvider _serviceProvider;
        private decimal _sum = 0;
        private int _isShowReferenceReceiptNumber;
        private int _showCompleteWorkOrderStatus;
        private int _showBillOfMaterialStatus;
        /// <summary>
        /// Set once in the constructor to 0 or 180 depending on IsTransactionColumnVisible.
        /// </summary>
        private int _hideColumnForPayment = 0;
        private bool _showItemsSalePurchaseOnly;
        private int _showColumnForPurchase;
        private bool _showConvertToSale;
        private bool _showConvertToPurchase;
        private bool _showConvertToDebitNote;
        private bool _showCompleteWorkOrder;
        private int _showColumnForSale;

        /// <summary>
        /// The summary type being listed; RefreshList replaces it when handed a
        /// TransactionSummaryType, and it goes to the service with every query.
        /// </summary>
        private TransactionSummaryType _transactionType;
        /// <summary>
        /// Date range copied into every SortData; Initialize seeds it from the inherited FromDate
        /// and ToDate, and FilterDateRange replaces it.
        /// </summary>
        private DateTime _fromDate;
        private DateTime _toDate;
        public EditItemModel<TransactionSummaryHeadListEntity> PTVM;
        private string _selectedSample;
        private bool _showItemsPrintButton;
        private int _showTotalPrice;
        private List<EditItemModel<TransactionSummaryHeadListEntity>> openWindowList;
        private bool _resetFilterValue = false;
        private string _selTransactionStatus;
        private Visibility _visibileItemsSalePurchaseOnly;
        private bool _isFocusNewRow;
        private string _searchText;
        /// <summary>
        /// GetRecordsBy records the last page request and its SortData in these fields.
        /// </summary>
        private int _startingIndex = 0;
        private TransactionSummaryType _oldTransactionType;
        private SortData _oldSortData;
        #endregion
        /// <summary>
        /// Finds the element for the current transaction type in the store-type settings XML and
        /// copies three settings from it. A missing file or a missing element makes it return
        /// early, leaving the current values as they are.
        /// </summary>
        private void ReadVisibility()
        {
            var settingFile = CommonInfo.SystemFilePath + @"//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(settingFile)) { return; }
            var doc = new System.Xml.XmlDocument();
            doc.Load(settingFile);
            var nodeName = _commonFuncDI.GetNodeName(_transactionType);

            // The XPath "//" prefix matches the first element with this name anywhere in the
            // document, at any depth.
            var node = doc.SelectSingleNode("//" + nodeName);
            if (node == null) { return; }


            // ShowTotalPrice is 100 when the attribute reads true and 0 otherwise.
            if (_commonFuncDI.ReadeAttr(node, "ShowTotalPrice", true)) ShowTotalPrice = 100;
            else ShowTotalPrice = 0;
            var mergeAllInvoicesInGSTReport = _commonFuncDI.ReadeAttrAsStr(node, "MergeAllInvoicesInGSTReport", "value", null);
            // Lowercased before the comparison, so "True" and "TRUE" both select merging; any
            // other text means one PDF per document.
            MergeAllInvoicesInGSTReport = mergeAllInvoicesInGSTReport.ToLower() == "true" ? true : false;
            // If the settings name any column other than "Date", GetRecordsBy runs no query and
            // the list stays unchanged.
            SortColumnName = _commonFuncDI.ReadeAttrAsStr(node, "SortColumnName", "value", "Date");


        }
        public Boolean MergeAllInvoicesInGSTReport
        {
            get { return _mergeAllInvoicesInGSTReport; }
            set { SetProperty(ref _mergeAllInvoicesInGSTReport, value); }
        }
        public String SortColumnName
        {
            get { return _sortColumnName; }
            set { SetProperty(ref _sortColumnName, value); }
        }
        /// <summary>
        /// Runs from the constructor before ReadVisibility, so the first SortData is built while
        /// _sortColumnName is still null and therefore sorts by "Date".
        /// </summary>
        private void Initialize()
        {
            _fromDate = FromDate;
            _toDate = ToDate;
            #region Register Service
            // Points Service at this instance; RefreshList sets it again.
            Service = this;
            #endregion
            if (TransactionType == TransactionSummaryType.B2B)
            {
                // This goes through the property setter, so it also runs RefreshList(null), which
                // rebuilds Filter and flips Reset while the constructor is still running.
                SelTransactionStatus = TransactionStatus.Unpaid.GetEnumDescription();
            }
        }

        /// <summary>
        /// Every read of the property returns a new command. The SortData the view passes becomes
        /// Filter as it is, without passing through GetSortData, so no company, dates or status are
        /// added to it here.
        /// </summary>
        public RelayCommand<SortData> SortCommand => new RelayCommand<SortData>(
                         (sort) =>
                         {
                             Filter = sort;
                         });

        /// <summary>
        /// Starts as a plain Date-descending sort with no company, dates or status; the first
        /// GetSortData call replaces it.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending);
        /// <summary>
        /// Every filtering path in this class ends by assigning this property; SetProperty raises
        /// the change notification for it.
        /// </summary>
        public object Filter
        {
            get => filter;
            set
            {
                SetProperty(ref filter, value);
            }
        }
        public ICommand DownloadCommand
        {
            get
            {
                // Created once, on first read, and enabled only while DownloadCanExecute returns
                // true.
                if (_downloadCommand == null) _downloadCommand = new RelayCommand(DownloadReport, DownloadCanExecute);
                return _downloadCommand;
            }
            set { SetProperty(ref _downloadCommand, value); }
        }
        /// <summary>
        /// Writes a PDF of every summary document in the selected range into the report folder.
        /// </summary>
        public void DownloadReport(object parameter)
        {
            try
            {
                // Busy state is set before the query starts, so the UI shows work while the rows
                // load.
                Aldavel.Service.UiServices.SetBusyState();
                // Reports take every matching row from index 0, not just the visible page.
                _manageTransactionsSummary.ListHead<DateTime>(0, int.MaxValue, GetSortData(), TransactionType).FireAndForget(list =>
                {
                    // Ensures the PDF folder exists, then deletes it with all its contents.
                    // GenerateAllPDF calls GetReportFolderPath again, which recreates the empty
                    // folder before any file is copied in, so files from an earlier download do
                    // not remain.
                    var reportFolderPath = GetReportFolderPath();
                    ClearReportFolder(reportFolderPath);
                    GenerateAllPDF(list);
                    if (MessageBox.Show("PDF report folder: " + reportFolderPath + "\n\nDo you want to open the folder?",
                        CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // UseShellExecute hands the folder path to the shell, which opens it with
                        // its default handler; without it Process.Start would try to run the path
                        // as a program.
                        Process.Start(new ProcessStartInfo() { FileName = reportFolderPath, UseShellExecute = true });
                    }
                }, ex =>
                {
                    // Failures of the query itself arrive in this callback and are shown to the
                    // user, not logged.
                    NotificationProvider.Error(CommonInfo.Caption, "Error: " + ex.Message);
                });
            }
            catch (Exception ex)
            {
                // Only exceptions raised while starting the download reach this handler, and they
                // are logged without a message to the user.
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// A delete that fails, for example because a file in the folder is open, is logged and the
        /// download carries on; files with the same names are then overwritten by the copy.
        /// </summary>
        private void ClearReportFolder(string reportFolderPath)
        {
            try
            {
                if (Directory.Exists(reportFolderPath))
                {
                    Directory.Delete(reportFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Renders every listed document to HTML and, unless merging is on, each one to its own
        /// PDF, then places the result in the report folder. When merging is on, one mergePDF.pdf
        /// is written; otherwise each per-document PDF is copied in under its own file name.
        /// </summary>
        private void GenerateAllPDF(List<TransactionSummaryHeadListEntity> listNew)
        {
            List<string> HtmlPathList = new List<string>();
            List<string> PdfPathList = new List<string>();
            List<Aldavel.ViewModel.GenerateHtml> GenerateHtmlList = new List<Aldavel.ViewModel.GenerateHtml>();
            // Individual PDFs are rendered only when the documents are not merged.
            GeneratePDF((!_mergeAllInvoicesInGSTReport).ToString(), HtmlPathList, PdfPathList, GenerateHtmlList, listNew);
            // Creates the folder again after ClearReportFolder deleted it.
            string reportFolderPath = GetReportFolderPath();

            if (_mergeAllInvoicesInGSTReport)
            {
                // With isOpen false nothing is opened; the joined HTML is written and converted to
                // merge.pdf beside it, and the returned path is the HTML file.
                var mergeHtml = MergeHtmls(HtmlPathList, false);
                // Converts the merged HTML a second time, this time into the report folder under
                // the fixed name mergePDF.pdf.
                GeneratePDF(mergeHtml, Path.Combine(reportFolderPath, "mergePDF.pdf"));
                // The count is the number of rows rendered, including any whose HTML could not be
                // produced, because GetHtmlPath still adds a path entry for them.
                NotificationProvider.Info(CommonInfo.Caption, "Total " + HtmlPathList.Count + " invoices merged and downloaded.");
            }
            else
            {
                foreach (var file in PdfPathList)
                {
                    // The PDFs were written beside their HTML files; this copies each one into the
                    // report folder and overwrites a file of the same name.
                    File.Copy(file, Path.Combine(reportFolderPath, Path.GetFileName(file)), true);
                }
                NotificationProvider.Info(CommonInfo.Caption, "Total " + HtmlPathList.Count + " invoices downloaded.");
            }
        }

        /// <summary>
        /// Derives the report folder from the directory of the B2C sale file path the helper
        /// returns, creating that directory and a "PDF" subfolder if needed. For a returned path
        /// ending in Reports\b2c.json the result is that Reports folder plus \PDF.
        /// </summary>
        private string GetReportFolderPath()
        {
            string reportFilePath = Path.GetDirectoryName(_transactionsViewModelHelper.GetFilePathFor("B2C", CommonLib.TransactionType.Sale));
            if (!Directory.Exists(reportFilePath))
            {
                Directory.CreateDirectory(reportFilePath);
            }
            string pdfReportPath = Path.Combine(reportFilePath, "PDF");
            if (!Directory.Exists(pdfReportPath))
            {
                Directory.CreateDirectory(pdfReportPath);
            }

            return pdfReportPath;
        }

        private String GetGSTTaxSlab(Guid headId)
        {
            // The slab comes from the first body line only, even when the lines carry different
            // slabs.
            var body = _manageTransactionsSummary.ListBody(headId);
            var slab = body?.FirstOrDefault()?.Body.GSTTaxSlab;

            return slab.GetEnumDescription();
        }



        /// <summary>
        /// Appends the value and a trailing comma, so a row built from "A" and 12 reads "A,12,".
        /// </summary>
        private static void AddCellValue(object value, StringBuilder row)
        {
            row.Append(value);
            row.Append(",");
        }

        /// <summary>
        /// A null List counts the same as an empty one and disables the download.
        /// </summary>
        public bool DownloadCanExecute(object parameter)
        {
            if (List?.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Self-reference set in Initialize and on every RefreshList.
        /// </summary>
        public TransactionsSummaryViewModel Service { get; set; }
        public bool ExplorePanel
        {
            get { return _explorePanel; }
            set { SetProperty(ref _explorePanel, value); }
        }
        public ICommand TransEditCommand { get; set; }

        public ICommand TransDeleteCommand { get; set; }

        public ICommand TransPayCommand { get; set; }

        public ICommand TransPrintCommand { get; set; }
        public ICommand TransOnePrintCommand { get; set; }

        public ICommand SelItemCommand { get; set; }
        public ICommand ConvertToSaleCommand { get; set; }
        public ICommand ConvertToPurchaseCommand { get; set; }
        public ICommand ConvertToDebitNoteCommand { get; set; }
        public ICommand CompleteWorkOrderCommand { get; set; }
        public ICommand GeneratePDFCommand { get; set; }
        /// <summary>
        /// Backing field for ExplorePanel; ChangeVisibility toggles it.
        /// </summary>
        public bool _explorePanel = true;
        /// <summary>
        /// Passed to the payment receipt increment to choose the payment-in or payment-out
        /// sequence.
        /// </summary>
        private bool _isPaymentIn = true;
        /// <summary>
        /// Rows ticked through SelItem; Print consumes them and replaces the list, OnePrint
        /// overwrites it with a single row, and RefreshList clears it.
        /// </summary>
        public List<TransactionSummaryHeadListEntity> _transactionHeadListEntities = new List<TransactionSummaryHeadListEntity>();
        /// <summary>
        /// Page size; 20 until GetRecordsBy records the size the paging control requests.
        /// </summary>
        private int _numberOfRecords = 20;

        /// <summary>
        /// The base class always receives TransactionType.Sale, whatever summary type this instance
        /// lists. The whole body is inside one try, so an exception part-way through is logged and
        /// the remaining steps, including command creation and ReadVisibility, do not run.
        /// </summary>
        public TransactionsSummaryViewModel(TransactionSummaryType trnsactionType, ICommonFuncDI commonFuncDI, ITransactionsViewModelHelper transactionsViewModelHelper, GSTRAPI.IFileConfigGst fileConfigGst, IFileConfig fileConfig, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactionsSummary manageTransactionsSummary, IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider) : base(CommonLib.TransactionType.Sale)
        {
            try
            {
                _transactionsViewModelHelper = transactionsViewModelHelper;
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                _fileConfig = fileConfig;
                _transactionType = trnsactionType;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactionsSummary = manageTransactionsSummary;
                // The type's name doubles as the item name written to logs and passed to every
                // edit view model created here.
                ItemName = TransactionType.ToString();
                _manageLogin = manageLogin;
                _manageTransactionSetting = manageTransactionSetting;
                _serviceProvider = serviceProvider;
                // IsTransactionColumnVisible returns false for every type, so this always sets
                // 180.
                HideColumnForPayment = IsTransactionColumnVisible(trnsactionType) ? 0 : 180;
                TableName = GetTableName(trnsactionType);
                IsPaymentButtonVisible(trnsactionType);
                // Must run before ReadVisibility; Initialize's status refresh therefore sees the
                // settings-file sort column as not yet read.
                Initialize();
                TransDeleteCommand = new RelayCommand(DeleteItem);
                TransEditCommand = new RelayCommand(EditItem);
                TransPayCommand = new RelayCommand(PayItem);
                TransPrintCommand = new RelayCommand(Print);
                TransOnePrintCommand = new RelayCommand(OnePrint);
                SelItemCommand = new RelayCommand(SelItem);
                ConvertToSaleCommand = new RelayCommand(ConvertToSale);
                ConvertToPurchaseCommand = new RelayCommand(ConvertToPurchase);
                ConvertToDebitNoteCommand = new RelayCommand(ConvertToDebitNote);
                CompleteWorkOrderCommand = new RelayCommand(CompleteWorkOrder);
                GeneratePDFCommand = new RelayCommand(CreatePDF);
                // Runs last, after commands exist, so a missing settings file only leaves the
                // defaults in place.
                ReadVisibility();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-TransactionsViewModel", ex);
            }
        }

        private void CompleteWorkOrder(object parameter)
        {
            // An empty string is not a TransactionSummaryType, so the refresh keeps the current
            // type.
            RefreshList("");
        }

        private static bool IsTransactionColumnVisible(TransactionSummaryType trnsactionType) => false;

        private string GetTableName(TransactionSummaryType trnsactionType)
        {
            return "";
        }

        private void ConvertToSale(object parameter)
        {
        }

        private void ConvertToPurchase(object parameter)
        {
        }

        private void ConvertToDebitNote(object parameter)
        {
        }

        private void IsPaymentButtonVisible(TransactionSummaryType trnsactionType)
        {
            // The same value is set for every transaction type.
            ShowItemsSalePurchaseOnly = false;
        }

        public decimal Sum
        {
            get { return _sum; }
            set { SetProperty(ref _sum, value); }
        }
        public int IsShowReferenceReceiptNumber
        {
            get { return _isShowReferenceReceiptNumber; }
            set { SetProperty(ref _isShowReferenceReceiptNumber, value); }
        }
        public int ShowCompleteWorkOrderStatus
        {
            get { return _showCompleteWorkOrderStatus; }
            set { SetProperty(ref _showCompleteWorkOrderStatus, value); }
        }
        public int ShowBillOfMaterialStatus
        {
            get { return _showBillOfMaterialStatus; }
            set { SetProperty(ref _showBillOfMaterialStatus, value); }
        }
        public int HideColumnForPayment
        {
            get { return _hideColumnForPayment; }
            set { SetProperty(ref _hideColumnForPayment, value); }
        }

        public Boolean ShowItemsSalePurchaseOnly
        {
            get { return _showItemsSalePurchaseOnly; }
            set { SetProperty(ref _showItemsSalePurchaseOnly, value); }
        }
        public int ShowColumnForPurchase
        {
            get { return _showColumnForPurchase; }
            set { SetProperty(ref _showColumnForPurchase, value); }
        }
        public Boolean ShowConvertToSale
        {
            get { return _showConvertToSale; }
            set { SetProperty(ref _showConvertToSale, value); }
        }
        public Boolean ShowConvertToPurchase
        {
            get { return _showConvertToPurchase; }
            set { SetProperty(ref _showConvertToPurchase, value); }
        }
        public Boolean ShowConvertToDebitNote
        {
            get { return _showConvertToDebitNote; }
            set { SetProperty(ref _showConvertToDebitNote, value); }
        }
        public Boolean ShowCompleteWorkOrder
        {
            get { return _showCompleteWorkOrder; }
            set { SetProperty(ref _showCompleteWorkOrder, value); }
        }
        public int ShowColumnForSale
        {
            get { return _showColumnForSale; }
            set { SetProperty(ref _showColumnForSale, value); }
        }
        public TransactionSummaryType TransactionType
        {
            get { return _transactionType; }
            // Unlike the other properties, this setter raises no change notification, and nothing
            // reloads until RefreshList or a Filter change.
            set { _transactionType = value; }
        }
        /// <summary>
        /// To Filter With A Range of DateTime
        /// </summary>
        protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
            // The dates are kept in fields, so later downloads, searches and refreshes reuse this
            // range, not just the list refresh triggered here.
            try
            {
                _fromDate = fromDate;
                _toDate = toDate;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-FilterDateRange", ex);
            }
        }

        protected override void DeleteItem(object parameter)
        {
            try
            {
                // When the common setting marks the application as online and no connection is
                // found, the delete is refused before anything is asked.
                if (_commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/Online", "value", false) == true && CommonFunc.CheckNet() == false)
                {
                    MessageBox.Show("Internet is required to run this application.", CommonInfo.Caption, MessageBoxButton.OK);
                    return;
                }
                // A null parameter keeps the current SelectedItem, which must then be set or the
                // next line throws and the exception is logged.
                if (parameter != null) SelectedItem = (TransactionSummaryHeadListEntity)parameter;
                // Captured before removal so the confirmation and the notification can still show
                // the receipt number.
                var receiptNumber = SelectedItem.Head.ReceiptNumber;
                // Nothing continues past a "No" answer.
                var result = MessageBox.Show($"Do You Want to Delete {receiptNumber}?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result != MessageBoxResult.Yes) return;
                log.Debug("Delete " + ItemName + " button");
                if (_manageTransactionsSummary.RemoveTransaction(SelectedItem.Head))
                {
                    // The parameter here is a row, not a TransactionSummaryType, so the refresh
                    // keeps the current type.
                    RefreshList(parameter);
                    NotificationProvider.Info("Transaction deleted", string.Format("Receipt number: {0}\nDate: {1}", receiptNumber, SelectedItem.Head.Date.ToString("d")));
                }
                else
                {
                    NotificationProvider.Error("Delete transaction error", "Unknown reason.");
                }
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-DeleteItem", ex);
            }
        }

        private void DeleteAdvancePayment(TransactionSummaryHeadEntity head)
        {
        }

        /// <summary>
        /// Change Parameter TransDetailsPanel Filter
        /// </summary>
        public void ChangeVisibility(Object parameter)
        {
            try
            {
                // Flips the panel on each call and then reloads the list.
                ExplorePanel = (ExplorePanel) ? false : true;

                RefreshList(parameter);
            }
            catch (Exception ex)
            {

                log.Error("TransactionsViewModelVisibility Changed", ex);
            }
        }

        public String SelectedSample
        {
            get { return _selectedSample; }
            set { SetProperty(ref _selectedSample, value); }
        }
        public Boolean ShowItemsPrintButton
        {
            get { return _showItemsPrintButton; }
            set { SetProperty(ref _showItemsPrintButton, value); }
        }
        public int ShowTotalPrice
        {
            get { return _showTotalPrice; }
            set { SetProperty(ref _showTotalPrice, value); }
        }
        public TransactionType TempTransactionType { get; set; }

        private void ReadSample(TransactionSummaryType transactionType, EditTransactionViewModel editTransactionViewModel)
        {

        }

        public void CheckedList(object parameter)
        {
            // Null rows are ignored; ticking the same row twice adds it twice, and unticking
            // removes one occurrence at a time.
            var headEntity = (TransactionSummaryHeadListEntity)parameter;
            if (headEntity != null) { this._transactionHeadListEntities.Add(headEntity); }
        }
        public void UnCheckedList(object parameter)
        {
            var headEntity = (TransactionSummaryHeadListEntity)parameter;
            if (headEntity != null) { this._transactionHeadListEntities.Remove(headEntity); }
        }
        /// <summary>
        /// The view sends an object[] of the row and its tick state. A missing or non-bool second
        /// element makes the casts throw, and there is no handler in this method.
        /// </summary>
        public void SelItem(object Parameter)
        {
            object[] parameter = (object[])Parameter;
            object dataproperty = parameter[0];
            bool IsChecked = (bool)parameter[1];
            if (dataproperty != null)
            {
                if (IsChecked == true)
                {
                    CheckedList(dataproperty);
                }
            }
            if (dataproperty != null && IsChecked == false)
            {
                UnCheckedList(dataproperty);
            }
        }

        /// <summary>
        /// Prints the one row given (or the selected row) the way Print prints the ticked rows.
        /// </summary>
        protected void OnePrint(object parameter)
        {
            // Replaces any ticked rows with this single row; a null parameter falls back to
            // SelectedItem. Print clears the list again afterwards.
            _transactionHeadListEntities = new List<TransactionSummaryHeadListEntity> { (TransactionSummaryHeadListEntity)parameter ?? SelectedItem };
            Print(parameter);
        }
        
        /// <summary>
        /// Writes the row's document as a PDF beside its HTML and opens it.
        /// </summary>
        private void CreatePDF(object parameter)
        {
            // Builds the PDF for a single row beside that row's HTML file and opens it.
            Aldavel.Service.UiServices.SetBusyState();
            // Sets SelectedItem to the given row as a side effect.
            var (htmlPath, generateHtml) = GetHtmlPath(parameter);
            // GetHtmlPath has already logged the failure, so this returns without a message.
            if (htmlPath == null)
            {
                return;
            }
            // Same folder and name, new extension: a path ending in inv.html gives inv.pdf.
            var pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
            if (GeneratePDF(htmlPath, pdfPath))
            {
                generateHtml.OpenFile(pdfPath);
            }
            else
            {
                NotificationProvider.Error(CommonInfo.Caption, "PDF could not be created.");
            }
        }

        /// <summary>
        /// Any exception is logged and returned as a pair of nulls. Callers that loop over rows see
        /// SelectedItem move to each row in turn, so after a batch it points at the last row.
        /// </summary>
        public (string htmlPath, Aldavel.ViewModel.GenerateHtml generateHtml) GetHtmlPath(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionSummaryHeadListEntity)parameter;
                }
                // The summary's own editor loads the document and writes its page, as it does when
                // it prints.
                return GetEditTransactionObject(SelectedItem).GetHtmlPath(false);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-Get Html Path", ex);
                return (null, null);
            }
        }
        /// <summary>
        /// Renders every ticked row, then either joins the per-document PDFs into one file or joins
        /// the HTML pages into one page and converts that. The ticked list is replaced afterwards
        /// even when the list was empty or rendering succeeded only in part.
        /// </summary>
        protected void Print(object parameter)
        {
            try
            {
                Aldavel.Service.UiServices.SetBusyState();
                // A missing UsePDF app setting counts as "false"; only the exact string "true"
                // selects the PDF-joining branch below.
                var usePDF = System.Configuration.ConfigurationManager.AppSettings["UsePDF"] ?? "false";

                if (_transactionHeadListEntities != null && _transactionHeadListEntities.Count > 0)
                {
                    List<string> HtmlPathList = new List<string>();
                    List<string> PdfPathList = new List<string>();
                    List<Aldavel.ViewModel.GenerateHtml> GenerateHtmlList = new List<Aldavel.ViewModel.GenerateHtml>();
                    GeneratePDF(usePDF, HtmlPathList, PdfPathList, GenerateHtmlList, _transactionHeadListEntities);

                    if (usePDF == "true")
                    {
                        // The name is the temp path followed by the date as yyyy-MM-dd and the
                        // long time, with every ':' and ' ' removed, plus ".pdf".
                        var tempPath = _commonFuncDI.GetTempPath() + DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToLongTimeString();
                        tempPath = tempPath.Replace(":", "").Replace(" ", "") + ".pdf";
                        // Only the file name is passed, so MargeMultiplePDF resolves it against
                        // the process's current directory.
                        MargeMultiplePDF(PdfPathList.ToArray(), Path.GetFileName(tempPath));
                        var filePath = System.AppDomain.CurrentDomain.BaseDirectory + Path.GetFileName(tempPath);
                        // Any row's GenerateHtml can open the file; the first non-null one is
                        // used, and nothing opens if every row failed.
                        GenerateHtmlList.FirstOrDefault(x => x != null)?.OpenFile(filePath);
                    }
                    else
                    {
                        // Joins the pages into merge.html, converts it and opens the PDF, or the
                        // HTML if conversion failed.
                        MergeHtmls(HtmlPathList, true);
                    }
                }

                // The selection is cleared after every print attempt.
                _transactionHeadListEntities = new List<TransactionSummaryHeadListEntity>();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-Bill Generate", ex);
            }
        }

        /// <summary>
        /// Fills the three lists in step, one entry per row at the same index, including null
        /// entries for rows whose HTML failed. When the flag reads "true" in any letter case, each
        /// page is also converted to a PDF beside its HTML and that path is recorded.
        /// </summary>
        private void GeneratePDF(string usePDFMerge, List<string> HtmlPathList, List<string> PdfPathList, List<Aldavel.ViewModel.GenerateHtml> GenerateHtmlList, List<TransactionSummaryHeadListEntity> transactionHeadListEntities)
        {
            int index = 0;
            for (int i = 0; i < transactionHeadListEntities.Count; i++)
            {
                var (htmlPath, genHtml) = GetHtmlPath(transactionHeadListEntities[i]);

                HtmlPathList.Add(htmlPath);
                GenerateHtmlList.Add(genHtml);
                #region PDF helper
                if (usePDFMerge.ToLower() == "true")
                {
                    GeneratePDF(htmlPath, null);

                    // The PDF path is derived by text replacement of ".html", matching the name
                    // GeneratePDF picks through Path.ChangeExtension for such files.
                    PdfPathList.Add(htmlPath.Replace(".html", ".pdf"));
                    index++;
                }
                #endregion
            }
        }

        /// <summary>
        /// Joins the bodies of the pages into one merge.html (head from the first page), turns it
        /// into a PDF and, when asked, opens the PDF, or the HTML if the PDF failed.
        /// </summary>
        private string MergeHtmls(List<string> HtmlPathList, bool isOpen = true, String outputPDFPath = null)
        {
            // Every input page must contain a literal "<body>" with no attributes and a "</body>";
            // otherwise IndexOf returns -1 and Substring takes the wrong span or throws.
            StringBuilder htmlString = new StringBuilder();
            for (int i = 0; i < HtmlPathList.Count; i++)
            {
                string html = File.ReadAllText(HtmlPathList[i]);
                // Only the first page supplies the text before its body; the other pages
                // contribute only their body content.
                if (i == 0) htmlString.Append(html.Substring(0, html.IndexOf("<body>")));
                int bodyStartIndex = html.IndexOf("<body>") + "<body>".Length;
                htmlString.Append(html.Substring(bodyStartIndex, html.IndexOf("</body>") - bodyStartIndex));
            }
            // With an empty list the result is just this closing text.
            htmlString.Append("</body></html>");

            // A fixed file in the Temp folder, overwritten on every merge.
            var htmlPath = _fileConfig.SystemFilePath + "//Temp//merge.html";
            File.WriteAllText(htmlPath, htmlString.ToString());
            // With no output path, the PDF is written as merge.pdf beside merge.html.
            var success = GeneratePDF(htmlPath, outputPDFPath);
            if (isOpen)
            {
                var generateHtml = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.GenerateHtml>(_serviceProvider, Array.Empty<object>());
                // Opens the PDF when conversion succeeded, otherwise the merged HTML itself, so
                // the user still sees the pages.
                generateHtml.OpenFile(success ? (string.IsNullOrEmpty(outputPDFPath) ? Path.ChangeExtension(htmlPath, ".pdf") : outputPDFPath) : htmlPath);
            }
            // Returns the HTML path, not the PDF, which lets GenerateAllPDF convert the same page
            // again to a different destination.
            return htmlPath;
        }

        /// <summary>
        /// This function combines all PDf's in one Merged pdf file.
        /// </summary>
        public static void MargeMultiplePDF(string[] PDFfileNames, string OutputFile)
        {
            //Creamos el Documento 
            iTextSharp.text.Document Doc = new iTextSharp.text.Document();

            // FileMode.Create overwrites an existing file of the same name.
            using (System.IO.FileStream fs = new System.IO.FileStream(OutputFile, System.IO.FileMode.Create))
            {               
                iTextSharp.text.pdf.PdfCopy pc = new iTextSharp.text.pdf.PdfCopy(Doc, fs);
                if (pc == null) return;
                //Abrimos el Documento para agregarle las hojas que querramos
                Doc.Open();

                //Leemos los documentos a unir
                foreach (string file in PDFfileNames)
                {
                    iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(file);
                    reader.ConsolidateNamedDestinations();

                    // Every page of each input is copied in array order; iTextSharp numbers pages
                    // from 1, hence the inclusive bound.
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        iTextSharp.text.pdf.PdfImportedPage page = pc.GetImportedPage(reader, i);
                        pc.AddPage(page);
                    }

                    reader.Close();
                }
                // The copy is closed before the document, and both before the using block disposes
                // the stream.
                pc.Close();
                Doc.Close();
            }
        }

        /// <summary>
        /// Converts one HTML file with HtmlToPDFUsingChromeHeadLess. A null or empty PDF path
        /// becomes the HTML path with a .pdf extension, and any exception is logged and reported as
        /// false.
        /// </summary>
        private bool GeneratePDF(string htmlPath, string pdfPath = null)
        {
            try
            {
                if (String.IsNullOrEmpty(pdfPath)) pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
                var converter = new HtmlToPDFUsingChromeHeadLess();
                return converter.ConvertHtmlToPDF(htmlPath, pdfPath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }
        }
        public ICommand OpenContextMenuCommand { get; set; }
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody { get; set; }
        protected override void PayItem(object parameter)
        {
        }

        /// <summary>
        /// Edits a copy of the selected row so the list row is untouched while the window is open.
        /// Exceptions are logged and the user is told to restart.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                Aldavel.Service.UiServices.SetBusyState();
                if (parameter != null)
                {
                    SelectedItem = (TransactionSummaryHeadListEntity)parameter;
                }
                log.Debug("Edit " + ItemName + " button");
                TransactionSummaryHeadListEntity TempTransaction = new TransactionSummaryHeadListEntity();
                // Copies properties from the selected row onto the new instance that the editor
                // will work on.
                EntityCloner.CloneProperties<TransactionSummaryHeadListEntity>(SelectedItem, TempTransaction);
                // The editor receives false where the new-item and HTML paths pass true.
                EditItemModel<TransactionSummaryHeadListEntity> ETVM = ActivatorUtilities.CreateInstance<EditTransactionSummaryViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType);
                EditItemView(parameter, TempTransaction, ETVM);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-EditItem", ex);
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }

        private static bool IsGridMode(TransactionSummaryHeadListEntity Item)
        {
            return true;
        }
        private void EditItemView(object parameter, TransactionSummaryHeadListEntity Item, EditItemModel<TransactionSummaryHeadListEntity> ETVM)
        {
            EditItemWindow eiw = new EditItemWindow();
            eiw.DataContext = ETVM;
            // A save inside the editor reaches ETVM_OnSave, which notifies the user and reselects
            // the matching row.
            ETVM.OnSave += ETVM_OnSave;
            eiw.Show();

            if (ETVM.SaveEdit)
            {
                Item = ETVM.Item;
                NotificationProvider.Info("Transaction saved", $"Id: {Item.Head.Id}\nDate: {Item.Head.Date.ToString("d")}\nPartner name: {""}");
                RefreshList(parameter);
                foreach (var item in List) if (Item.Head.Id == item.Head.Id) SelectedItem = item;
            }

        }
        protected override void NewItem(object parameter)
        {
            // Starts the async work without awaiting it; NewItemAsync logs its exceptions, since
            // nothing awaits the task.
            NewItemAsync(parameter);
        }

        private async Task NewItemAsync(object parameter)
        {
            try
            {
                await NewCodeAsync(parameter);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-NewItem", ex);
            }
        }

        public void NewCode(object parameter)
        {

        }

        /// <summary>
        /// Builds an empty head for the current type dated now, picks an edit view model and opens
        /// it in a new window. IsGridMode returns true, so the branch below depends only on the
        /// store type.
        /// </summary>
        public async Task NewCodeAsync(object parameter)
        {
            Aldavel.Service.UiServices.SetBusyState();
            log.Debug("New " + ItemName + " button");
            EditItemModel<TransactionSummaryHeadListEntity> ETVM = null;
            TransactionSummaryHeadListEntity Item = new TransactionSummaryHeadListEntity();
            Item.Head = new TransactionSummaryHeadEntity();
            Item.Head.TransactionType = TransactionType;

            Item.Head.Date = DateTime.Now;

            #region Only for item entry mode
            if (IsGridMode(Item))
            {
                // A view model and a receipt number are prepared here for textile showroom and
                // mandi store types. Other store types get a view model further below.
                if (CommonInfo.StoreType == CommonInfo.StoreTypes.Dynamic.GetEnumDescription() || CommonInfo.StoreType == CommonInfo.StoreTypes.Mandi.GetEnumDescription())
                {
                    EditTransactionSummaryViewModel editTransactionViewModel;
                    EditTransactionSummaryBaseViewModel editTransactionBaseViewModel;
                    GetTransactionViewModelObject(out ETVM, Item, out editTransactionViewModel, out editTransactionBaseViewModel);
                    editTransactionViewModel.InitializeAsync();
                    // Only B2B summaries take part in the receipt-number chain here.
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
            }

            #endregion

            // For any other store type no view model exists yet, so a plain summary editor is
            // created and started.
            if (ETVM == null)
            {
                var newTransactionViewModel = GetEditTransactionObject(Item);
                newTransactionViewModel.InitializeAsync();
                ETVM = newTransactionViewModel;
            }

            // Handlers are added to whichever view model was chosen, so a save refreshes the
            // selection and closing runs ETVM_OnClose.
            ETVM.OnSave += ETVM_OnSave;
            ETVM.OnClose += ETVM_OnClose;
            NewItemView(parameter, Item, ETVM);
        }

        private void ETVM_OnClose()
        {
        }

        /// <summary>
        /// The stored payment number is read through CommonFunc, not from this class's static
        /// field. When none is stored, the view model's proposed number becomes the baseline;
        /// otherwise the view model gets the increment and that number is stored back.
        /// </summary>
        private void GetReceiptNumberForPayment(Aldavel.ViewModel.EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            currentReceiptNumberForPayment = CommonFunc.GetCurrentReceiptNumberForPayment();
            if (currentReceiptNumberForPayment == null)
            {
                currentReceiptNumberForPayment = editPartyPaymentTransactionViewModel.ReceiptNumber;
            }
            else
            {
                editPartyPaymentTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPayment(currentReceiptNumberForPayment, _isPaymentIn);
                CommonFunc.SetCurrentReceiptNumberForPayment(editPartyPaymentTransactionViewModel.ReceiptNumber);
            }
            
        }

        private void GetPartyPaymentTransactionViewObject(out EditItemModel<TransactionSummaryHeadListEntity> ETVM, TransactionSummaryHeadListEntity Item, out Aldavel.ViewModel.EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            // Always yields a null ETVM; the caller receives the payment view model only through
            // the second out parameter.
            editPartyPaymentTransactionViewModel = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.EditPartyPaymentTransactionViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
            editPartyPaymentTransactionViewModel.WindowHeight = 550;
            ETVM = null;
        }

        private void GetReceiptNumber(EditTransactionSummaryViewModel editTransactionViewModel, EditTransactionSummaryBaseViewModel editTransactionBaseViewModel)
        {
            // Skips the chain for non-B2B types and for a null view model.
            if (_transactionType == TransactionSummaryType.B2B && editTransactionViewModel != null)
            {
                GetReceiptNumber(editTransactionViewModel);
            }
        }

        /// <summary>
        /// The first new window after a reset keeps the number its view model proposed and records
        /// it; each later window has its number replaced by the increment of the last recorded one,
        /// which becomes the new last. With two windows opened in turn, the second therefore gets
        /// the number after the first's.
        /// </summary>
        private void GetReceiptnumberForSale(EditTransactionViewModel editTransactionViewModel)
        {
            if (currentReceiptNumberForSale == null)
            {
                currentReceiptNumberForSale = editTransactionViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForSale(currentReceiptNumberForSale, true);
                currentReceiptNumberForSale = editTransactionViewModel.ReceiptNumber;
            }
        }
        private void GetReceiptnumberForMandiSale(EditTransactionBaseViewModel editTransactionBaseViewModel)
        {
            if (currentReceiptNumberForSale == null)
            {
                currentReceiptNumberForSale = editTransactionBaseViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionBaseViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForSale(currentReceiptNumberForSale, true);
                currentReceiptNumberForSale = editTransactionBaseViewModel.ReceiptNumber;
            }
        }
        private void GetReceiptnumberForMandiSale(EditTransactionMandiViewModel editTransactionMandiViewModel)
        {
            if (currentReceiptNumberForSale == null)
            {
                currentReceiptNumberForSale = editTransactionMandiViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionMandiViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForSale(currentReceiptNumberForSale, true);
                currentReceiptNumberForSale = editTransactionMandiViewModel.ReceiptNumber;
            }
        }

        private void GetReceiptNumberForExpense(EditTransactionViewModel editTransactionViewModel)
        {
        }

        /// <summary>
        /// Summary documents use the purchase slot, so this chain shares
        /// currentReceiptNumberForPurchase with GetReceiptNumberForPurchaseForOther. The increment
        /// is chosen by the current transaction type.
        /// </summary>
        private void GetReceiptNumber(EditTransactionSummaryViewModel editTransactionViewModel)
        {
            if (currentReceiptNumberForPurchase == null)
            {
                currentReceiptNumberForPurchase = editTransactionViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(_transactionType, currentReceiptNumberForPurchase);
                currentReceiptNumberForPurchase = editTransactionViewModel.ReceiptNumber;
            }
        }
        private void GetReceiptNumberForPurchaseForOther(EditTransactionBaseViewModel editTransactionBaseViewModel)
        {
            if (currentReceiptNumberForPurchase == null)
            {
                currentReceiptNumberForPurchase = editTransactionBaseViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionBaseViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPurchase(currentReceiptNumberForPurchase);
                currentReceiptNumberForPurchase = editTransactionBaseViewModel.ReceiptNumber;
            }
        }
        /// <summary>
        /// The base view model output is always null; ETVM and editTransactionViewModel end up as
        /// the same object.
        /// </summary>
        private void GetTransactionViewModelObject(out EditItemModel<TransactionSummaryHeadListEntity> ETVM, TransactionSummaryHeadListEntity Item, out EditTransactionSummaryViewModel editTransactionViewModel, out EditTransactionSummaryBaseViewModel editTransactionBaseViewModel)
        {
            editTransactionViewModel = null;
            editTransactionBaseViewModel = null;
            editTransactionViewModel = GetEditTransactionObject(Item);
            ETVM = editTransactionViewModel;
        }
        private EditTransactionSummaryViewModel GetEditTransactionObject(TransactionSummaryHeadListEntity Item)
        {
            // Created through ActivatorUtilities, so the given item, flag, item name and type are
            // matched to constructor parameters and the rest come from the service provider.
            return ActivatorUtilities.CreateInstance<EditTransactionSummaryViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }
        private EditTransactionMandiViewModel GetEditTransactionMandiObject(TransactionSummaryHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionMandiViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }
        private EditTransactionViewModel GetEditTransactionDynamicObject(TransactionSummaryHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }
        /// <summary>
        /// The amount format "#.##" keeps at most two decimals and drops trailing zeros: 1250.5
        /// shows as 1250.5, and 0 shows as an empty string.
        /// </summary>
        private void ETVM_OnSave(TransactionSummaryHeadListEntity Item)
        {
            NotificationProvider.Info("Transaction added", $"Invoice Number: {Item.Head.ReceiptNumber}\nDate: {Item.Head.Date.ToString("d")}\nAmount: {Item.Head.TotalValue.ToString("#.##")}");
            // Reselects the row with the same Id when the list already holds it; a duplicate Id
            // leaves the last match selected.
            if (List != null)
            {
                foreach (var item in List)
                    if (Item.Head.Id == item.Head.Id)
                        SelectedItem = item;
            }
        }

        private void NewItemView(object parameter, TransactionSummaryHeadListEntity Item, EditItemModel<TransactionSummaryHeadListEntity> ETVM)
        {
            // New-item windows open maximized unless the view model is the one held in PTVM.
            ETVM.WindowState = WindowState.Maximized;
            if (ETVM == PTVM) ETVM.WindowState = WindowState.Normal;

            EditItemWindow eiw = new EditItemWindow { DataContext = ETVM };
            // Closing any new-item window resets every receipt chain, so with two windows open,
            // closing one restarts numbering for the next window from that window's own proposal.
            eiw.Closed += EIV_Closed;
            eiw.Show();
        }

        private void EIV_Closed(object sender, System.EventArgs e)
        {
            currentReceiptNumberForSale = null;
            currentReceiptNumberForPurchase = null;
            currentReceiptNumberForPayment = null;
            currentReceiptNumberForExpense = null;
        }

        protected override void RefreshList(object parameter)
        {
            try
            {
                // Only a TransactionSummaryType parameter changes the listed type; rows, strings
                // and null leave it as is.
                if (parameter != null && parameter is TransactionSummaryType)
                {
                    _transactionType = (TransactionSummaryType)parameter;
                }
                log.Debug("Refresh " + ItemName + " list");
                Service = this;
                Filter = GetSortData();
                // Flips the inherited flag so its value differs on every refresh, even when the
                // rebuilt filter matches the old one.
                Reset = !Reset;
                // Ticked rows are dropped because the rows they came from may no longer be shown.
                _transactionHeadListEntities.Clear();
                VisibileItemsSalePurchaseOnly = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-RefreshList", ex);
            }
        }

        private void FilterPaymentOut(object parameter, List<TransactionSummaryHeadListEntity> list)
        {

        }

        public String SelTransactionStatus
        {
            get { return _selTransactionStatus; }
            // Every assignment refreshes the list, including one made during construction.
            set
            {
                SetProperty(ref _selTransactionStatus, value);
                RefreshList(null);
            }
        }
        public Visibility VisibileItemsSalePurchaseOnly
        {
            get { return _visibileItemsSalePurchaseOnly; }
            set { SetProperty(ref _visibileItemsSalePurchaseOnly, value); }
        }

        public Boolean IsFocusNewRow
        {
            get { return _isFocusNewRow; }
            set { SetProperty(ref _isFocusNewRow, value); }
        }

        protected override void FilterItems(object parameter)
        {
            try
            {
                // The parameter's text becomes the search string; a null parameter clears the
                // search.
                var searchText = parameter?.ToString();
                _searchText = searchText;
                Filter = GetSortData();
                RefreshUserControlList();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-FilterItems", ex);
            }
        }

        /// <summary>
        /// Builds the SortData from the current fields at call time, always descending. A null
        /// status means All; otherwise spaces in the status text become underscores before
        /// Enum.Parse, so text that matches no member throws and the calling method logs it.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData(string.IsNullOrEmpty(_sortColumnName) ? "Date" : _sortColumnName, ListSortDirection.Descending, _searchText)
            {
                CompanyId = CommonInfo.SelectedCompanyId,
                FromDate = _fromDate,
                ToDate = _toDate,
                TransactionStatus = _selTransactionStatus == null ? TransactionStatus.All : (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_"))
            };
        }
        public async Task<int> GetTotalCount()
        {
            try
            {
                await Task.Delay(100);
                return 0;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// The method always returns an empty collection; rows reach the view only when the query's
        /// callback assigns List. A sortData that is not a SortData throws on the cast, is logged,
        /// and yields the same empty result.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {

            List<TransactionSummaryHeadListEntity> list = null;
            try
            {
                var sortByColumn = (SortData)sortData;

                // The paging arguments are kept in fields before any query starts.
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                _oldTransactionType = TransactionType;
                _oldSortData = (SortData)sortData;
                ShowItemsPrintButton = false;
                
                Stopwatch sw = Stopwatch.StartNew();
                sw.Start();
                sw.Start();

                #region Filters
                // Only a Date sort issues a query; for any other column name the list keeps its
                // current rows.
                if (sortByColumn.ColumnName == "Date")
                {
                    _manageTransactionsSummary.ListHead<DateTime>(startingIndex, numberOfRecords, sortData, TransactionType)
                    .FireAndForget(result =>
                    {
                        list = result;
                        List = list;
                    }, ex =>
                    {
                        NotificationProvider.Error($"{CommonInfo.Caption}", $"Error: {ex.Message}");
                    });
                }
                // The logged time covers the code from the stopwatch start up to this point.
                sw.Stop();
                log.Info("Time taken in refresh " + sw.ElapsedMilliseconds.ToString());
                return new List<object>();
                #endregion
            }

            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }

        public override void OpenSetting(object obj)
        {
        }

        protected override void RefreshPage(object parameter)
        {
            // An empty string keeps the current type, so this reloads the same summary type with a
            // rebuilt filter.
            RefreshList("");
        }

        private bool IsShowPrintButton()
        {
            return false;
        }

        private void CaluclateSum(object sortData)
        {
        }
    }
}
