using BusinessLayer;
using BusinessLayer.Interface;
using EntityLayer;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Common;
using GSTRAPI;
using System.Text;
using Aldavel.Service;
using System.Collections.ObjectModel;
using Aldavel.Model;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;
using CommonLib;
using Aldavel.ViewModel.Tables;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using System.Collections;
using TelveVex.Tables.Interfaces;
using TelveVex;
using System.Configuration;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UnitOfWorkDemo.Core;
using Aldavel.Utility;
using GoogleDriveHelper;

namespace Red_Inventory_Management.ViewModel
{
    public partial class TransactionsViewModel : TableModel<TransactionHeadListEntity>, IPageControlContract
    {
        #region Initialize
        ICommonFuncDI _commonFuncDI;
        IFileConfigGst _fileConfigGst;
        IFileConfig _fileConfig;
        ITransactionsViewModelHelper _transactionsViewModelHelper;
        IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private bool _mergeAllInvoicesInGSTReport;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These counters are static, so every open transactions screen shares them. The first
        /// new-entry window records the number its editor proposed. Each later window gets the next
        /// number derived from it. All four counters are cleared when any edit window closes, so
        /// the next window again starts from the editor's own number.
        /// </summary>
        static string? currentReceiptNumberForSale = null;
        static string? currentReceiptNumberForPurchase = null;
        static string? currentReceiptNumberForPayment = null;
        static string? currentReceiptNumberForExpense = null;
        string _sortColumnName;

        List<EditItemModel<TransactionHeadListEntity>> openWindowList;
        bool _resetFilterValue;
        private bool _isPaymentIn = true;
        public List<TransactionHeadListEntity> _transactionHeadListEntities = new List<TransactionHeadListEntity>();
        string _searchText;
        int _startingIndex;

        public delegate void CancelDlg(TransactionType transactionType);
        public delegate void SaveDlg(TransactionType transactionType, bool isPaymentIn);
        public delegate void SaveExtDlg(TransactionType transactionType, bool isPaymentIn);

        private TransactionsViewModel(ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst)
        {
            try
            {
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                Initialize();
                openWindowList = new List<EditItemModel<TransactionHeadListEntity>>();
                ReadVisibility();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(TransactionsViewModel), ex);
            }

        }

        private void ReadVisibility()
        {
            var settingFile = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(settingFile))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();

            doc.Load(settingFile);
            var key = _commonFuncDI.GetNodeName(_transactionType, true, "");
            var xmlNode = doc.SelectSingleNode("//" + key);

            if (xmlNode == null)
            {
                return;
            }

            var showProductPrice = CommonAldavel.IsTotalPriceRequired(_transactionType);
            if (_commonFuncDI.ReadeAttr(xmlNode, "ShowTotalPrice", true))
            {
                // Column widths act as visibility: 100 or 120 shows the column, 0 hides it.
                ShowTotalPrice = 100;
            }
            else
            {
                ShowTotalPrice = 0;
            }
            // The receipt-number column defaults to shown only on Sale screens when the setting is
            // absent.
            var showReceiptNumber = _transactionType == TransactionType.Sale ? true : false;
            if (_commonFuncDI.ReadeAttr(xmlNode, "ShowReceiptNumber", showReceiptNumber))
            {
                ShowReceiptNumber = 120;
            }
            else
            {
                ShowReceiptNumber = 0;
            }

            var mergeAllInvoices = _commonFuncDI.ReadeAttrAsStr(xmlNode, "MergeAllInvoicesInGSTReport", "value", null);
            // Only a value equal to "true", ignoring case, turns merging on. Absent or anything
            // else means off.
            MergeAllInvoicesInGSTReport = mergeAllInvoices?.ToLower() == "true" ? true : false;
            // Falls back to sorting by Date when the setting is missing.
            SortColumnName = _commonFuncDI.ReadeAttrAsStr(xmlNode, "SortColumnName", "value", "Date");
        }

        public bool MergeAllInvoicesInGSTReport
        {
            get => _mergeAllInvoicesInGSTReport;
            set
            {
                SetProperty(ref _mergeAllInvoicesInGSTReport, value);
            }
        }


        public string SortColumnName
        {
            get => _sortColumnName;
            set
            {
                SetProperty(ref _sortColumnName, value);
            }
        }

        void Initialize()
        {
            _fromDate = FromDate;
            _toDate = ToDate;
            Service = this;
            if (TransactionType == TransactionType.Sale || TransactionType == TransactionType.Purchase)
            {
                SelTransactionStatus = CommonFunc.GetEnumDescription(TransactionStatus.All);

            }
            else
            {
                SelTransactionStatus = CommonFunc.GetEnumDescription(TransactionStatus.All);
            }
        }

        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>(sort =>
                {
                    Filter = sort;
                });
            }
        }

        private object filter = new SortData("Date", ListSortDirection.Descending);
        public object Filter
        {
            get
            {
                return filter;
            }
            set
            {
                SetProperty(ref filter, value);
            }
        }
        private ICommand _downloadCommand = null;
        bool _allReports = false;
        bool _excelReport = false;
        bool _jsonReport = false;
        private bool _pdfReport = false;

        public ICommand DownloadCommand
        {
            get
            {
                if (_downloadCommand == null)
                {
                    _downloadCommand = new RelayCommand(ReportDownloadWindowOpen, (b) =>
                    {
                        return true;
                    });
                }
                return _downloadCommand;
            }

            set
            {
                SetProperty(ref _downloadCommand, value);
            }
        }

        public void ReportDownloadWindowOpen(object parameter)
        {
            try
            {
                Red_Inventory_Management.Views.ReportDownloadWindow reportDownloadWindow = new Red_Inventory_Management.Views.ReportDownloadWindow();
                var MVM = CommonAldavel.GetWindowByViewModel<MainWindowViewModel>(Application.Current?.Windows[0].DataContext as MainWindowViewModel);
                reportDownloadWindow.Owner = MVM;
                if (reportDownloadWindow.ShowDialog() != true)
                {
                    return;
                }

                _allReports = reportDownloadWindow.ViewModel.AllReports;
                _excelReport = reportDownloadWindow.ViewModel.ExcelReport;
                _jsonReport = reportDownloadWindow.ViewModel.JsonReport;
                _pdfReport = reportDownloadWindow.ViewModel.PdfReport;
                _transactionsViewModelHelper.SetReportSelection(_allReports, _excelReport, _jsonReport);

                DownloadReport(parameter);
            }
            catch (Exception ex)
            {
                log.Error(nameof(ReportDownloadWindowOpen) + "-" + nameof(ReportDownloadWindowOpen), ex);
            }
        }

        public void DownloadReport(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                // Month and year come from the end of the selected date range.
                var month = _toDate.Month;  // Get the Month
                var year = _toDate.Year; // Get the Year
                if (SelectdColumnName == "ReceiptNumber")
                {
                    // Reports take every matching row from index 0 with int.MaxValue as the page
                    // size, not just the visible page.
                    _manageTransactions.ListHead<string>(0, int.MaxValue, GetSortData(), TransactionType).FireAndForget(list =>
                    {
                        CreateReport(parameter, list, month, year);
                    }, ex =>
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Error: " + ex.Message);
                    });
                }
                else
                {
                    _manageTransactions.ListHead<DateTime>(0, int.MaxValue, GetSortData(), TransactionType).FireAndForget(list =>
                    {
                        CreateReport(parameter, list, month, year);
                    }, ex =>
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Error: " + ex.Message);
                    });
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        private bool CreateReport(object parameter, List<TransactionHeadListEntity> list, int month, int year)
        {
            UiServices.SetBusyState();
            var sortData = GetSortDataForDebitNoteCreditNote();
            var listDebitNote = _manageTransactions.ListHeadDebitOrCredit(sortData);
            // Debit and credit notes in the same date range are appended to the caller's list, so
            // the report and PDFs cover them too.
            list.AddRange(listDebitNote);
            // PDF-only selection produces invoice PDFs and no tax report. It returns false to mark
            // that the report helper was skipped. Nothing is generated when the screen is not
            // Sale.
            if (_pdfReport && !_allReports && !_excelReport && !_jsonReport)
            {
                if (_transactionType == TransactionType.Sale)
                {
                    GenerateAllPDF(list);
                    var reportFolderPath = GetReportFolderPath();
                    if (MessageBox.Show("PDF report folder: " + reportFolderPath + "\n\nDo you want to open the folder?",
                   Common.CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(new ProcessStartInfo() { FileName = reportFolderPath, UseShellExecute = true });
                    }
                }
                return false;
            }

            // With "all reports" on a Sale screen, the invoice PDFs are produced first and the tax
            // report follows.
            if (_allReports && _transactionType == TransactionType.Sale)
            {
                GenerateAllPDF(list);
            }
            _transactionsViewModelHelper.DownloadReport(parameter, list, _transactionType, month, year).FireAndForget(result =>
            {
                UiServices.SetBusyState();
                if (result.Success)
                {
                    // On success the helper returns the written file path in the Error field. The
                    // folder is derived from that path.
                    if (MessageBox.Show("Report downloaded at this path " + result.Error + "\n\nDo you want to open the folder?",
                   Common.CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        OpenDirectory(result.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Error in Report downloaded " + result.Error, Common.CommonInfo.Caption);
                }
            }, null);
            return true;
        }

        private static void OpenDirectory(string text)
        {
            var filePath = System.IO.Path.GetDirectoryName(text);
            if (System.IO.Directory.Exists(filePath))
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo() { FileName = filePath, UseShellExecute = true });
            }
        }

        private void ClearReportFolder(string reportFolderPath)
        {
            try
            {
                if (System.IO.Directory.Exists(reportFolderPath))
                {
                    System.IO.Directory.Delete(reportFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        private void GenerateAllPDF(List<TransactionHeadListEntity> listNew)
        {
            List<string>? HtmlPathList = new List<string>();
            List<string>? PdfPathList = new List<string>();
            List<GenerateHtml> GenerateHtmlList = new List<GenerateHtml>();
            // The flag is inverted so individual PDFs are rendered only when invoices are not
            // merged. When merging, only HTML is produced and converted once as a whole.
            GeneratePDF((!_mergeAllInvoicesInGSTReport).ToString(), HtmlPathList, PdfPathList, GenerateHtmlList, listNew);
            string reportFolderPath = GetReportFolderPath();

            if (_mergeAllInvoicesInGSTReport)
            {
                // The merged HTML is first converted to the default PDF beside merge.html, then
                // converted again into the report folder.
                var mergeHtml = MergeHtmls(HtmlPathList, false);
                var outputPDFPath = System.IO.Path.Combine(reportFolderPath, "mergePDF.pdf");
                GeneratePDF(mergeHtml, outputPDFPath);
                NotificationProvider.Info(Common.CommonInfo.Caption, "Total " + HtmlPathList.Count + " invoices merged and downloaded.");
            }
            else
            {
                foreach (var file in PdfPathList)
                {
                    var destinationFileName = System.IO.Path.Combine(reportFolderPath, System.IO.Path.GetFileName(file));
                    System.IO.File.Copy(file, destinationFileName, true);
                }
                // The count comes from the HTML list. It includes entries whose HTML could not be
                // built, because those still add a null path.
                NotificationProvider.Info(Common.CommonInfo.Caption, "Total " + HtmlPathList.Count + " invoices downloaded.");

            }
        }

        private string GetReportFolderPath()
        {
            // PDFs go in a "PDF" subfolder beside the B2C report file. Both folders are created if
            // absent.
            var reportFolderPath = System.IO.Path.GetDirectoryName(_transactionsViewModelHelper.GetFilePathFor("B2C", TransactionType.Sale));
            if (!System.IO.Directory.Exists(reportFolderPath))
            {
                System.IO.Directory.CreateDirectory(reportFolderPath);
            }
            reportFolderPath = System.IO.Path.Combine(reportFolderPath, "PDF");
            if (!System.IO.Directory.Exists(reportFolderPath))
            {
                System.IO.Directory.CreateDirectory(reportFolderPath);
            }

            return reportFolderPath;
        }

        private string GetGSTTaxSlab(string headId)
        {
            var bodyList = _manageTransactions.ListBody(headId);
            // Uses the slab of the first line's product. An entry with no lines yields the
            // description of a null slab.
            var gstTaxSlab = bodyList?.FirstOrDefault()?.Product.GSTTaxSlab;
            return CommonFunc.GetEnumDescription(gstTaxSlab);
        }

        private static void AddCellValue(object value, StringBuilder row)
        {
            row.Append(value);
            row.Append(",");
        }
        #endregion

        #region Properties

        public bool DownloadCanExecute(object parameter)
        {
            if (List?.Count > 0)
            {
                return true;
            }

            return false;
        }
        public TransactionsViewModel Service { get; set; }
        public bool _explorePanel = true;
        public bool ExplorePanel
        {
            get
            {
                return _explorePanel;
            }
            set
            {
                SetProperty(ref _explorePanel, value);
            }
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

        public event SaveDlg OnSave;
        public event SaveExtDlg OnSaveExt;

        public event SaveDlg OnClose;

        public EditItemModel<TransactionHeadListEntity> PTVM;

        string selectedSample;

        IManagePartners _managePartner;
        IManageCompanyInformation _manageCompanyInformation;
        IManageProducts _manageProducts;
        IManageTransactions _manageTransactions;
        BusinessLayer.IManageLogin _manageLogin;
        IManageTransactionSetting _manageTransactionSetting;
        IManageBatchNumbers _manageBatchNumbers;
        bool _isEWayBill;
        IServiceProvider _serviceProvider;
        #endregion
        public TransactionsViewModel(TransactionType trnsactionType, ICommonFuncDI commonFuncDI, ITransactionsViewModelHelper transactionsViewModelHelper, IFileConfigGst fileConfigGst, IFileConfig fileConfig, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, BusinessLayer.IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider) : base(trnsactionType)
        {
            try
            {
                _transactionsViewModelHelper = transactionsViewModelHelper;
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                _fileConfig = fileConfig;
                if (trnsactionType == TransactionType.EWayBill)
                {
                    _isEWayBill = true;
                    // An e-way bill screen behaves as a Sale screen. The flag later limits rows to
                    // entries with an e-way bill number.
                    trnsactionType = TransactionType.Sale;
                }
                if (trnsactionType == TransactionType.Purchase)
                {
                    DownloadText = "Download Purchase Report";
                }
                _transactionType = trnsactionType;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                ItemName = TransactionType.ToString();
                _manageLogin = manageLogin;
                _manageTransactionSetting = manageTransactionSetting;
                _serviceProvider = serviceProvider;
                // 180 is the shown width and 0 hides the column, per transaction type.
                IsShowReferenceReceiptNumber = trnsactionType == TransactionType.Payment ? 180 : 0;
                HideColumnForPayment = IsTransactionColumnVisible(trnsactionType) ? 0 : 180;
                ShowCompleteWorkOrderStatus = trnsactionType == TransactionType.WorkOrderEntry ? 180 : 0;
                ShowBillOfMaterialStatus = trnsactionType == TransactionType.BillOfMaterial ? 180 : 0;
                TableName = GetTableName(trnsactionType);
                ShowColumnForPurchase = (trnsactionType == TransactionType.Purchase) ? 180 : 0;
                ShowColumnForSale = (trnsactionType == TransactionType.Sale || trnsactionType == TransactionType.Payment) ? 180 : 0;
                IsPaymentButtonVisible(trnsactionType);
                ShowConvertToSale = trnsactionType == TransactionType.PurchaseOrder ? true : false;
                ShowConvertToPurchase = trnsactionType == TransactionType.SaleOrder ? true : false;
                ShowConvertToDebitNote = trnsactionType == TransactionType.PurchaseReturn ? true : false;
                ShowCompleteWorkOrder = TransactionType == TransactionType.WorkOrderEntry;

                Initialize();
                TransDeleteCommand = new RelayCommand(DeleteItem);
                TransEditCommand = new RelayCommand(EditItem);
                TransPayCommand = new RelayCommand(PayItem);
                TransPrintCommand = new RelayCommand(Print);
                SelItemCommand = new RelayCommand(SelItem);
                ConvertToSaleCommand = new RelayCommand(ConvertToSale);
                ConvertToPurchaseCommand = new RelayCommand(ConvertToPurchase);
                ConvertToDebitNoteCommand = new RelayCommand(ConvertToDebitNote);
                CompleteWorkOrderCommand = new RelayCommand(CompleteWorkOrder);
                GeneratePDFCommand = new RelayCommand(CreatePDF);
                TransOnePrintCommand = new RelayCommand(OnePrint);

                ReadVisibility();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(TransactionsViewModel), ex);
            }

        }

        private void CompleteWorkOrder(object parameter)
        {
            if (parameter != null)
            {
                SelectedItem = (TransactionHeadListEntity)parameter;
            }
            SelectedItem.Head.IsWorkOrderCompleted = true;

            if (_manageTransactions.AddOrModifyTransaction(SelectedItem.Head))
            {
                NotificationProvider.Info("Aldavel", "Work Order is Completed Successfull.");
            }
            else
            {
                NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
            }
            RefreshList("");

        }

        private static bool IsTransactionColumnVisible(TransactionType trnsactionType)
        {
            return trnsactionType == TransactionType.Payment || trnsactionType == TransactionType.DeliveryChallan || trnsactionType == TransactionType.BillOfMaterial || trnsactionType == TransactionType.WorkOrderEntry;
        }

        private string GetTableName(TransactionType trnsactionType)
        {
            string tableName = null;
            if (_transactionType == TransactionType.Payment)
            {
                if (_isPaymentIn)
                {
                    tableName = trnsactionType.ToString() + " In  Transactions";
                }
                else
                {
                    tableName = trnsactionType.ToString() + " Out  Transactions";
                }
            }
            else
            {
                tableName = trnsactionType.ToString() + " Transactions";
            }

            return tableName;
        }

        private void ConvertToSale(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                // Conversion changes the type of the same entry in place and gives it a new
                // number. No copy is kept as an order.
                SelectedItem.Head.TransactionType = TransactionType.Sale;
                // Sale numbers continue from the highest invoice number for the entry's GST
                // marking.
                var receiptNumber = _manageTransactions.MaxInvoiceNumber(SelectedItem.Head.MarkForGST);
                SelectedItem.Head.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType.Sale, receiptNumber);
                if (_manageTransactions.AddOrModifyTransaction(SelectedItem.Head))
                {
                    NotificationProvider.Info("Aldavel", "Converted to Sale Successfully. Receipt Number is " + SelectedItem.Head.ReceiptNumber);
                }
                else
                {
                    NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
                }

                RefreshList("");
            }
            catch (Exception)
            {
                NotificationProvider.Error("Aldavel", "Some issue in Conversion.Please Restart the Application.");
            }
        }

        private void ConvertToPurchase(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                SelectedItem.Head.TransactionType = TransactionType.Purchase;
                var receiptNumber = _manageTransactions.MaxBillNumber();
                SelectedItem.Head.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType.Purchase, receiptNumber);
                if (_manageTransactions.AddOrModifyTransaction(SelectedItem.Head))
                {
                    NotificationProvider.Info("Aldavel", "Converted to Purchase Successfully. Receipt Number is " + SelectedItem.Head.ReceiptNumber);
                }
                else
                {
                    NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
                }

                RefreshList("");
            }
            catch (Exception)
            {
                NotificationProvider.Error("Aldavel", "Some issue in Conversion.Please Restart the Application.");
            }
        }

        private void ConvertToDebitNote(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                SelectedItem.Head.TransactionType = TransactionType.DebitNote;
                var receiptNumber = _manageTransactions.MaxDebitNoteNumber();
                SelectedItem.Head.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType.DebitNote, receiptNumber);
                if (_manageTransactions.AddOrModifyTransaction(SelectedItem.Head))
                {
                    NotificationProvider.Info("Aldavel", "Converted to Debit Note  Successfully. Receipt Number is " + SelectedItem.Head.ReceiptNumber);
                }
                else
                {
                    NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
                }
                RefreshList("");
            }
            catch (Exception)
            {
                NotificationProvider.Error("Aldavel", "Some issue in Conversion.Please Restart the Application.");
            }
        }

        private void IsPaymentButtonVisible(TransactionType trnsactionType)
        {
            bool showItemsSalePurchaseOnly = (trnsactionType == TransactionType.Payment
                || trnsactionType == TransactionType.Expense
                || trnsactionType == TransactionType.Quotation
                || trnsactionType == TransactionType.PurchaseOrder || TransactionType == TransactionType.WorkOrderEntry || TransactionType == TransactionType.DeliveryChallan || TransactionType == TransactionType.WorkOrderEntry || TransactionType == TransactionType.BillOfMaterial) ? false : true;

            ShowItemsSalePurchaseOnly = showItemsSalePurchaseOnly;
        }

        decimal _sum;
        public decimal Sum
        {
            get
            {
                return _sum;
            }
            set
            {
                SetProperty(ref _sum, value);
            }
        }

        decimal _basicAmount;
        public decimal BasicAmount
        {
            get
            {
                return _basicAmount;
            }
            set
            {
                SetProperty(ref _basicAmount, value);
            }
        }

        decimal _gstAmount;
        public decimal GSTAmount
        {
            get
            {
                return _gstAmount;
            }
            set
            {
                SetProperty(ref _gstAmount, value);
            }
        }

        private int _isShowReferenceReceiptNumber;
        public int IsShowReferenceReceiptNumber
        {
            get
            {
                return _isShowReferenceReceiptNumber;
            }
            set
            {
                SetProperty(ref _isShowReferenceReceiptNumber, value);
            }
        }

        private int _showCompleteWorkOrderStatus;
        public int ShowCompleteWorkOrderStatus
        {
            get
            {
                return _showCompleteWorkOrderStatus;
            }
            set
            {
                SetProperty(ref _showCompleteWorkOrderStatus, value);
            }
        }


        private int _showBillOfMaterialStatus;
        public int ShowBillOfMaterialStatus
        {
            get
            {
                return _showBillOfMaterialStatus;
            }
            set
            {
                SetProperty(ref _showBillOfMaterialStatus, value);
            }
        }

        private int _hideColumnForPayment;
        public int HideColumnForPayment
        {
            get
            {
                return _hideColumnForPayment;
            }
            set
            {
                SetProperty(ref _hideColumnForPayment, value);
            }
        }

        private bool _showItemsSalePurchaseOnly;
        public bool ShowItemsSalePurchaseOnly
        {
            get
            {
                return _showItemsSalePurchaseOnly;
            }
            set
            {
                SetProperty(ref _showItemsSalePurchaseOnly, value);
            }
        }

        private int _showColumnForPurchase;
        public int ShowColumnForPurchase
        {
            get
            {
                return _showColumnForPurchase;
            }
            set
            {
                SetProperty(ref _showColumnForPurchase, value);
            }
        }

        private bool _showConvertToSale;
        public bool ShowConvertToSale
        {
            get
            {
                return _showConvertToSale;
            }
            set
            {
                SetProperty(ref _showConvertToSale, value);
            }
        }

        private bool _showConvertToPurchase;
        public bool ShowConvertToPurchase
        {
            get
            {
                return _showConvertToPurchase;
            }
            set
            {
                SetProperty(ref _showConvertToPurchase, value);
            }
        }

        private bool _showConvertToDebitNote;
        public bool ShowConvertToDebitNote
        {
            get
            {
                return _showConvertToDebitNote;
            }
            set
            {
                SetProperty(ref _showConvertToDebitNote, value);
            }
        }

        private bool _showCompleteWorkOrder;
        public bool ShowCompleteWorkOrder
        {
            get
            {
                return _showCompleteWorkOrder;
            }
            set
            {
                SetProperty(ref _showCompleteWorkOrder, value);
            }
        }

        private int _showColumnForSale;
        public int ShowColumnForSale
        {
            get
            {
                return _showColumnForSale;
            }
            set
            {
                SetProperty(ref _showColumnForSale, value);
            }
        }

        private TransactionType _transactionType;
        public TransactionType TransactionType { get => _transactionType; set => _transactionType = value; }

        protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
            try
            {
                _fromDate = fromDate;
                _toDate = toDate;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(FilterDateRange), ex);
            }
        }

        DateTime _fromDate;
        DateTime _toDate;

        protected override void DeleteItem(object parameter)
        {
            try
            {
                // When the online setting is on, deleting requires internet.
                if (_commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/Online", "value", false) == true)
                    if (CommonFunc.CheckNet() == false)
                    {
                        MessageBox.Show("Internet is required to run this application.", Common.CommonInfo.Caption, System.Windows.MessageBoxButton.OK);
                        return;
                    }
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                string date = SelectedItem.Head.Date.ToString("d");
                string receipt = SelectedItem.Head.ReceiptNumber;

                // Entries referenced by any payment cannot be deleted until those payments are
                // removed. Entries with an e-way bill number cannot be deleted.
                if (_manageTransactions.ListHeadPaymentByReference(SelectedItem.Head.ReceiptNumber).Count > 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Can't delete this entry cause it is already paid/partial paid.Please delete payment entry first.");
                    return;
                }
                else if (!string.IsNullOrEmpty(SelectedItem.Head.EWayBillNumber))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Can't delete this entry cause e-Way bill generated");
                    return;
                }
                else
                if (MessageBox.Show("Do You Want to Delete " + receipt + "?",
                "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    log.Debug("Delete " + ItemName + " button");
                    decimal totalPrice = SelectedItem.Head.TotalPrice; //we show deposit name in the delete message
                    string id = SelectedItem.Head.Id;
                    Dictionary<string, decimal>? averagePriceToUpdate = null;
                    // Only purchases change stock cost, so only they recompute average prices
                    // before removal.
                    if (SelectedItem.Head.TransactionType == TransactionType.Purchase)
                    {
                        averagePriceToUpdate = GetAveragePriceAfterDelete(id);
                    }
                    bool result = _manageTransactions.RemoveTransaction(SelectedItem.Head, averagePriceToUpdate);
                    if (result)
                    {
                        RefreshList(parameter);
                        NotificationProvider.Info("Transaction deleted", string.Format("Id: {0}\nDate: {1}\nDeposit name: {2}", id, date, totalPrice));
                    }
                    else
                    {
                        NotificationProvider.Error("Delete transaction error", "Unknown reason.");
                    }
                    // Single-user installs start a database sync in the background without
                    // waiting.
                    if (_fileConfig.IsMultiUser == "false")
                    {
                        var sysnHelper = new SyncHelper(this._fileConfig, this._managePartner, this._manageCompanyInformation, this._manageProducts, this._manageTransactions, this._manageLogin);
                        Task task = Task.Run(async () => { await sysnHelper.SyncDatabaseAsync(); });

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(DeleteItem), ex);
            }
        }

        private void DeleteAdvancePayment(TransactionHeadEntity head)
        {
            if (head.TransactionType == TransactionType.Payment)
            {
                var transctionType = head.ReferenceTransactionType == TransactionType.Sale ? TransactionType.AdvancePaymentInDiscount : TransactionType.AdvancePaymentOutDiscount;
                var receiptNumber = "AD_" + head.ReceiptNumber;
                var listTransaction = _manageTransactions.ListHead(receiptNumber, transctionType);
                // Assumes a matching advance entry named "AD_" plus the receipt number exists.
                // FirstOrDefault returning null would throw.
                _manageTransactions.RemoveTransaction(listTransaction.FirstOrDefault().Head, null);
            }
        }

        private Dictionary<string, decimal>? GetAveragePriceAfterDelete(string id)
        {
            // Maps product id to its new average cost. RemoveTransaction receives null instead
            // when any line fails to compute.
            Dictionary<string, decimal>? averagePriceToUpdate = new Dictionary<string, decimal>();
            try
            {

                var list = _manageTransactions.ListBody(id);
                foreach (var item in list)
                {
                    if (item.Product != null)
                    {
                        var remainingQuantity = _manageTransactions.GetRemainingQuantity(item.Product.Id);
                        var totalPrice = (remainingQuantity * item.Product.AverageCostPrice);
                        var productLines = list.Where(x => x.Product?.Id == item.Product.Id).ToList();
                        var lineItemPrice = productLines.Sum(x => x.Body.Quantity * x.Body.Price);
                        var lineQuantity = productLines.Sum(x => x.Body.Quantity);
                        var remainingPrice = totalPrice - lineItemPrice;
                        if (item.Product != null && remainingQuantity != lineQuantity)
                        {
                            // Gives the average cost of stock left after this purchase's lines are
                            // removed. Example: 10 units left at an average of 5 is 50. Removing a
                            // line of 4 units at 6 takes away 24. That leaves 26 over 6 units,
                            // about 4.33. All lines of the same product are removed together. A
                            // product with no units left keeps its current average.
                            averagePriceToUpdate[item.Product.Id] = remainingPrice.GetValueOrDefault() / (remainingQuantity - lineQuantity);
                        }
                    }

                }
                return averagePriceToUpdate;
            }
            catch (Exception e)
            {
                log.Error(e.StackTrace);
            }
            return null;
        }


        public void ChangeVisibility(object parameter)
        {
            try
            {
                if (ExplorePanel == true)
                {
                    ExplorePanel = false;
                }
                else
                {
                    ExplorePanel = true;
                }

                RefreshList(parameter);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "Visibility Changed", ex);
            }
        }

        public string SelectedSample
        {
            get { return selectedSample; }

            set
            {
                SetProperty(ref selectedSample, value);
            }
        }

        bool _showItemsPrintButton;
        public bool ShowItemsPrintButton
        {
            get
            {
                return _showItemsPrintButton;
            }
            set
            {
                SetProperty(ref _showItemsPrintButton, value);
            }
        }


        int _showTotalPrice;
        public int ShowTotalPrice
        {
            get
            {
                return _showTotalPrice;
            }
            set
            {
                SetProperty(ref _showTotalPrice, value);
            }
        }

        private int _showReceiptNumber;
        public int ShowReceiptNumber
        {
            get
            {
                return _showReceiptNumber;
            }
            set
            {
                SetProperty(ref _showReceiptNumber, value);
            }
        }

        public TransactionType TempTransactionType { get; set; }

        private void ReadSample(TransactionType transactionType, EditTransactionViewModel editTransactionViewModel)
        {
            var settingFile = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(settingFile))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(settingFile);
            var key = _commonFuncDI.GetNodeName(_transactionType, false, "");
            var xmlNode = doc.SelectSingleNode("//" + key);
            string defaultTemplateName = "Other-2";

            if (_fileConfig.IsMultiUser == "false")
            {
                string? templateFolderName = null;
                // Sale-like and delivery-challan-like types read the template of their base type,
                // so they share one setting.
                if (editTransactionViewModel.IsSaleTemplateApply(editTransactionViewModel.TransactionType))
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.Sale, false);
                    SelectedSample = _commonFuncDI.ReadeAttrAsStr(xmlNode, templateFolderName, "value", defaultTemplateName);
                }
                else
                if (editTransactionViewModel.IsDeliveryChallanTemplateApply(editTransactionViewModel.TransactionType))
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.DeliveryChallan, false);
                    SelectedSample = _commonFuncDI.ReadeAttrAsStr(xmlNode, templateFolderName, "value", defaultTemplateName);
                }
                else
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(editTransactionViewModel.TransactionType, false);
                    SelectedSample = _commonFuncDI.ReadeAttrAsStr(xmlNode, templateFolderName, "value", defaultTemplateName);
                }


                // "sample1" applies only when the setting lookup itself returns null.
                if (SelectedSample == null)
                {
                    SelectedSample = "sample1";
                }
            }
            else
            {

                SelectedSample = ReadSettingForMultiUser();
            }
        }

        private string ReadSettingForMultiUser()
        {
            var companyId = _commonFuncDI.GetSelectedCompanyId();
            // The lookup uses the selected company and this screen's type.
            TransactionSettingDetail transactionSetting = _manageTransactionSetting.GetTransactionSetting(_commonFuncDI.GetSelectedCompanyId(), _transactionType);
            if (transactionSetting == null)
            {
                // Multi-user setups without a stored setting get an empty template name.
                return "";
            }
            string template = transactionSetting.Template;
            return template;
        }

        public void CheckedList(object parameter)
        {
            TransactionHeadListEntity? item = (TransactionHeadListEntity?)parameter;
            if (item != null)
            {
                _transactionHeadListEntities.Add(item);
            }
        }

        public void UnCheckedList(object parameter)
        {
            TransactionHeadListEntity? item = (TransactionHeadListEntity?)parameter;
            if (item != null)
            {
                _transactionHeadListEntities.Remove(item);
            }
        }

        public void SelItem(object Parameter)
        {
            // The parameter is a two-element array: the row, then its checked state.
            object[] values = (object[])Parameter;
            object param = values[0];
            bool isChecked = (bool)values[1];
            if (param != null)
            {
                if (isChecked)
                {
                    CheckedList(param);
                }

            }
            if (param != null && !isChecked)
                UnCheckedList(param);

        }

        /// <summary>
        /// Prints the one row given (or the selected row) the way Print prints the ticked rows.
        /// </summary>
        protected void OnePrint(object parameter)
        {
            _transactionHeadListEntities = new List<TransactionHeadListEntity> { (TransactionHeadListEntity)parameter ?? SelectedItem };
            Print(parameter);
        }

        /// <summary>
        /// Writes the row's invoice as a PDF beside its HTML and opens it.
        /// </summary>
        private void CreatePDF(object parameter)
        {
            UiServices.SetBusyState();
            var (htmlPath, generateHtml) = GetHtmlPath(parameter);
            if (htmlPath == null)
            {
                return;
            }
            var pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
            if (GeneratePDF(htmlPath, pdfPath))
            {
                generateHtml.OpenFile(pdfPath);
            }
            else
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "PDF could not be created.");
            }
        }


        public (string htmlPath, GenerateHtml generateHtml) GetHtmlPath(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                EditTransactionViewModel ETVM1;
                EditTransactionBaseViewModel ETVM2;
                GetTransactionViewModelObject(out EditItemModel<TransactionHeadListEntity> ETVM, SelectedItem, out ETVM1, out ETVM2);

                ObservableCollection<BindableTransactionBodyListEntity> TransactionBody = ETVM1.TransactionBody;

                TempTransactionType = ETVM1.TransactionType;

                ReadSample(TempTransactionType, ETVM1);


                decimal discountInPercentage;
                // Unparsable text fields are treated as zero, since TryParse leaves zero on
                // failure.
                decimal.TryParse(ETVM1.DiscountOnTotal, out discountInPercentage);

                decimal roundoff;
                decimal.TryParse(ETVM1.RoundOff, out roundoff);
                ETVM1.LoadColumnSettings("");

                decimal CESS1;
                decimal.TryParse(ETVM1.CESS1, out CESS1);

                decimal CESS2;
                decimal.TryParse(ETVM1.CESS2, out CESS2);

                int decimalPlaces = ETVM1.DefaultValueForDecimalPlaces;

                GenerateHtml generateHtml1 = new GenerateHtml(_commonFuncDI, _manageTransactions, _managePartner, _manageTransactionSetting)
                {
                    ColumnSettings = ETVM1.ColumnSettings.ToList(),
                    FinalPrice = CommonFunc.GetFinalPriceWithOutRoundOff(ETVM1.TotalPrice, ETVM1.GST, ETVM1.CESS, CESS1, CESS2, ETVM1.TotalDiscount, ETVM1.InsuranceAmount, decimalPlaces) + roundoff,
                    NonTaxableAmountTotal = ETVM1.NonTaxableAmountTotal,
                    GrossSale = ETVM1.NonTaxableAmountTotal > 0 ? CommonFunc.GetFinalPriceWithOutRoundOff(ETVM1.TotalPrice, ETVM1.GST, ETVM1.CESS, CESS1, CESS2, ETVM1.TotalDiscount, ETVM1.InsuranceAmount, decimalPlaces) + roundoff + ETVM1.NonTaxableAmountTotal : 0,

                    TransactionBody = CommonFunc.ConvertListToObservableCollection(TransactionBody),

                    Item = SelectedItem,
                    SelectedPartner = SelectedItem.Partner,
                    TransactionType = ETVM1.TransactionType,
                    TotalDiscount = ETVM1.TotalDiscount,
                    TotalQuantity = ETVM1.TotalQuantity,
                    TotalDiscountInPercentage = discountInPercentage,
                    TotalPrice = ETVM1.TotalPrice,
                    ReceiptNumber = ETVM1.ReceiptNumber,
                    PInvoiceNumber = ETVM1.InvoiceNumber,

                    CESS = ETVM1.CESS,
                    GST = ETVM1.GST,
                    ShowGstTaxSlabColumnAndBottomTax = ETVM1.ShowGstTaxSlabColumn,

                    GstVisibility = ETVM1.GstVisibility,
                    SgstVisibility = ETVM1.SgstVisibility,
                    CESSVisibility = ETVM1.CESSVisibility,
                    CgstVisibility = ETVM1.CgstVisibility,

                    _isMarkNShowGST = ETVM1.MarkNShowGST

                };

                bool isPrint = false;
                string? path = null;

                if (ETVM1.IsSaleTemplateApply(ETVM1.TransactionType))
                {
                    path = generateHtml1.GetHtml("InvoiceTemplates", SelectedSample, false, isPrint, "Original");
                }
                else if (ETVM1.IsPurchaseTemplateApply(ETVM1.TransactionType))
                {
                    path = generateHtml1.GetHtml("PurchaseTemplates", SelectedSample, false, false, "Original");
                }
                else if (ETVM1.IsDeliveryChallanTemplateApply(ETVM1.TransactionType))
                {
                    path = generateHtml1.GetHtml("DeliveryChallanTemplates", SelectedSample, false, false, "Original");
                }
                else
                {
                    path = generateHtml1.GetHtml(ETVM1.TransactionType.ToString() + "Templates", SelectedSample, true, false, "Original");
                }

                return (path, generateHtml1);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-Get Html Path", ex);
                // A failure yields a null path and generator. Callers still add them to their
                // lists.
                return (null, null);
            }
        }

        protected void Print(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                var usePDF = ConfigurationManager.AppSettings["UsePDF"];

                // Printing only works on rows ticked through SelItem. With none ticked, nothing is
                // generated.
                if (_transactionHeadListEntities != null && _transactionHeadListEntities.Count > 0)
                {
                    List<string>? HtmlPathList = new List<string>();
                    List<string>? PdfPathList = new List<string>();
                    List<GenerateHtml> GenerateHtmlList = new List<GenerateHtml>();
                    GeneratePDF(usePDF, HtmlPathList, PdfPathList, GenerateHtmlList, _transactionHeadListEntities);

                    if (usePDF == "true")
                    {
                        // Builds a time-stamped name with colons and spaces removed, so it is a
                        // valid file name. Only the name part is used for the merged output.
                        var tempPath = _commonFuncDI.GetTempPath() + DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToLongTimeString();
                        tempPath = tempPath.Replace(":", "").Replace(" ", "");
                        tempPath = tempPath + ".pdf";

                        MargeMultiplePDF(PdfPathList.ToArray(), Path.GetFileName(tempPath));
                        var filePath = System.AppDomain.CurrentDomain.BaseDirectory + Path.GetFileName(tempPath);
                        var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider, Array.Empty<object>());
                        generateHtml.OpenFile(filePath);
                    }
                    else
                    {
                        MergeHtmls(HtmlPathList, true);
                    }

                }

                // The selection is cleared after every print attempt, including when nothing was
                // selected.
                _transactionHeadListEntities = new List<TransactionHeadListEntity>(); // empty old items
                Initialize();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-Bill Generate", ex);
            }
        }

        private void GeneratePDF(string usePDFMerge, List<string>? HtmlPathList, List<string>? PdfPathList, List<GenerateHtml> GenerateHtmlList, List<TransactionHeadListEntity> transactionHeadListEntities)
        {
            for (int i = 0; i < transactionHeadListEntities.Count; i++)
            {
                var (htmlPath, generateHtml) = GetHtmlPath(transactionHeadListEntities[i]);
                HtmlPathList.Add(htmlPath);
                GenerateHtmlList.Add(generateHtml);

                // Compared case-insensitively, so "True" and "true" both enable PDF output. A null
                // setting throws here.
                if (usePDFMerge.ToLower() == "true")
                {
                    GeneratePDF(htmlPath);
                    // The PDF path is assumed to be the HTML path with ".html" replaced by ".pdf",
                    // which matches GeneratePDF's default output name.
                    PdfPathList.Add(htmlPath.Replace(".html", ".pdf"));
                }
            }
        }

        private string MergeHtmls(List<string> HtmlPathList, bool isOpen = true, string? outputPDFPath = null)
        {
            string? PreTagStr = null;
            System.Text.StringBuilder htmlString = new System.Text.StringBuilder();
            for (int i = 0; i < HtmlPathList.Count; i++)
            {
                string html = File.ReadAllText(HtmlPathList[i]);
                if (i == 0)
                {
                    // The head section, everything before "<body>", is copied from the first file
                    // only, so all invoices render with its styles. Each file must contain
                    // lowercase "<body>" and "</body>", or Substring throws.
                    PreTagStr = html.Substring(0, html.IndexOf("<body>"));
                    htmlString.Append(PreTagStr);
                }
                // Only the inner body of each file is appended, so the bodies appear back to back
                // in one document.
                int bodyStartIndex = html.IndexOf("<body>") + "<body>".Length;
                int bodyEndIndex = html.IndexOf("</body>");
                int bodyLength = bodyEndIndex - bodyStartIndex;
                string mainBody = html.Substring(bodyStartIndex, bodyLength);
                htmlString.Append(mainBody);
            }
            htmlString.Append("</body></html>");

            // Always writes the same merge.html under Temp, overwriting the previous merge.
            var htmlPath = _fileConfig.SystemFilePath + "//Temp//merge.html";
            System.IO.File.WriteAllText(htmlPath, htmlString.ToString());
            var success = GeneratePDF(htmlPath, outputPDFPath);
            // If PDF conversion fails and opening was requested, the HTML itself is opened
            // instead.
            if (success)
            {
                if (isOpen)
                {
                    if (string.IsNullOrEmpty(outputPDFPath))
                    {
                        outputPDFPath = Path.ChangeExtension(htmlPath, ".pdf");
                    }
                    var generateHtm = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider, Array.Empty<object>());
                    generateHtm.OpenFile(outputPDFPath);
                }
            }
            else
            {
                if (isOpen)
                {
                    var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider, Array.Empty<object>());
                    generateHtml.OpenFile(htmlPath);
                }
            }
            // Returns the HTML path, not the PDF, whether or not conversion succeeded.
            return htmlPath;

        }

        public static void MargeMultiplePDF(string[] PDFfileNames, string OutputFile)
        {
            Document doc = new Document();
            using (FileStream fs = new FileStream(OutputFile, FileMode.Create))
            {
                PdfCopy pdf = new PdfCopy(doc, fs);
                PdfReader reader = null;
                if (pdf == null)
                {

                    return;
                }
                doc.Open();
                foreach (string file in PDFfileNames)
                {
                    reader = new PdfReader(file);
                    reader.ConsolidateNamedDestinations();
                    // PdfReader pages are numbered from 1, so the loop runs through NumberOfPages
                    // inclusive.
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        PdfImportedPage page = pdf.GetImportedPage(reader, i);
                        pdf.AddPage(page);
                    }
                    var format = reader.AcroForm;
                    // Each reader is closed after its pages are copied, so only one source file is
                    // open at a time.
                    reader.Close();
                }
                pdf.Close();
                doc.Close();
            }
        }

        bool GeneratePDF(string htmlPath, string? pdfPath = null)
        {
            try
            {
                if (string.IsNullOrEmpty(pdfPath))
                {
                    // Without an explicit target, the PDF is written next to the HTML with the
                    // same name.
                    pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
                }
                Html2Pdf.HtmlToPDFUsingChromeHeadLess convertPDFWithPrint = new Html2Pdf.HtmlToPDFUsingChromeHeadLess();
                var result = convertPDFWithPrint.ConvertHtmlToPDF(htmlPath, pdfPath);
                return result;
            }
            catch (Exception ex)
            {
                // Conversion errors are logged and reported as false, so callers fall back rather
                // than fail.
                log.Error(ex.Message);
                return false;
            }

        }

        public ICommand OpenContextMenuCommand { get; set; }
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody { get; set; }

        protected override void PayItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                // Completed entries cannot be paid again.
                if (SelectedItem.Head.TransactionStatus == TransactionStatus.Paid)
                {
                    NotificationProvider.Info(Common.CommonInfo.Caption, SelectedItem.Head.ReceiptNumber + " is already paid.");
                    return;
                }
                TransactionHeadListEntity TempTransaction = new TransactionHeadListEntity();
                TempTransaction.Head = new TransactionHeadEntity();
                TempTransaction.Head.TransactionType = TransactionType.Payment;
                TempTransaction.Head.Date = DateTime.Now;
                TempTransaction.Head.ReferenceTransactionType = TransactionType;
                // The payment is linked to the source entry by its receipt number and type.
                TempTransaction.Head.ReferenceReceiptNumber = SelectedItem.Head.ReceiptNumber;

                var ETVM = new EditPaymentTransactionViewModel(TempTransaction, true, ItemName, TransactionType.Payment, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin, _manageBatchNumbers, _serviceProvider);
                PTVM = ETVM;
                ETVM.WindowState = WindowState.Normal;
                ETVM.OnSave += new EditItemModel<TransactionHeadListEntity>.SaveDlg(ETVM_OnSave);
                NewItemView(parameter, TempTransaction, ETVM);

                RefreshList(null);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(PayItem), ex);
            }
        }




        protected override void EditItem(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                if (parameter != null)
                {
                    SelectedItem = (TransactionHeadListEntity)parameter;
                }
                log.Debug("Edit " + ItemName + " button");
                TransactionHeadListEntity TempTransaction = new TransactionHeadListEntity();
                // Edits go to a clone, so closing without saving leaves the listed row unchanged.
                EntityCloner.CloneProperties<TransactionHeadListEntity>(SelectedItem, TempTransaction);//clone the instance for safe temporary editing
                EditItemModel<TransactionHeadListEntity> ETVM;
                // Document-like types open the grid editor. Expenses and payments use their own
                // dialogs.
                if (IsGridMode(TempTransaction))
                {

                    if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                    {
                        ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType);
                    }
                    else
                    if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                    {
                        ETVM = ActivatorUtilities.CreateInstance<EditTransactionMandiViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType);
                    }
                    else
                    {
                        ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType);
                    }
                }
                else
                {
                    if (TempTransaction.Head.TransactionType == TransactionType.Expense)
                    {
                        ETVM = ActivatorUtilities.CreateInstance<EditExpenseViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType, _commonFuncDI, _fileConfigGst, _fileConfig);
                    }
                    else
                    {
                        ETVM = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.EditPartyPaymentTransactionViewModel>(_serviceProvider, TempTransaction, false, ItemName, TempTransaction.Head.TransactionType);
                    }
                    ETVM.WindowState = WindowState.Normal;

                }
                EditItemView(parameter, TempTransaction, ETVM);
            }
            catch (Exception ex)
            {
                new StackTrace(ex, true).GetFrame(0).GetFileLineNumber();
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(EditItem), ex);
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }

        private static bool IsGridMode(TransactionHeadListEntity Item)
        {
            return Item.Head.TransactionType == TransactionType.Sale ||
                                        Item.Head.TransactionType == TransactionType.Quotation ||
                                        Item.Head.TransactionType == TransactionType.Purchase ||
                                        Item.Head.TransactionType == TransactionType.PurchaseOrder ||
                                        Item.Head.TransactionType == TransactionType.PurchaseReturn ||
                                        Item.Head.TransactionType == TransactionType.DebitNote ||
                                        Item.Head.TransactionType == TransactionType.CreditNote ||
                                        Item.Head.TransactionType == TransactionType.SaleOrder ||
                                        Item.Head.TransactionType == TransactionType.DeliveryChallan ||
                                        Item.Head.TransactionType == TransactionType.BillOfMaterial ||
                                        Item.Head.TransactionType == TransactionType.WorkOrderEntry || Item.Head.TransactionType == TransactionType.SaleReturn;
        }

        private void EditItemView(object parameter, TransactionHeadListEntity Item, EditItemModel<TransactionHeadListEntity> ETVM)
        {
            Views.EditItemWindow EIV = new Views.EditItemWindow();
            EIV.DataContext = ETVM;
            ETVM.OnSave += new EditItemModel<TransactionHeadListEntity>.SaveDlg(ETVM_OnSave);
            ETVM.OnClose += new EditItemModel<TransactionHeadListEntity>.CloseDlg(ETVM_OnClose);
            EIV.Show();
            // Show is not modal, so SaveEdit is read immediately after the window opens, not after
            // the user finishes.
            if (ETVM.SaveEdit)
            {
                Item = (TransactionHeadListEntity)ETVM.Item;
                NotificationProvider.Info("Transaction saved", string.Format("Id: {0}\nDate: {1}\nPartner name: {2}", Item.Head.Id, Item.Head.Date.ToString("d"), (Item.Partner as PartnerEntity)?.Name));
                RefreshList(parameter);
                foreach (TransactionHeadListEntity Item1 in List)
                {
                    if (Item.Head.Id == Item1.Head.Id)
                        SelectedItem = Item1;
                }
            }
        }

        protected override void NewItem(object parameter)
        {

            NewItemAsync(parameter);
        }
        private async Task NewItemAsync(object parameter)
        {
            try
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                await NewCodeAsync(parameter);
                stopWatch.Stop();
                // Whole seconds only: 1500 ms logs as 1.
                log.Info("Total time spend to open a new Window " + (stopWatch.ElapsedMilliseconds / 1000).ToString() + " Second");
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(NewItem), ex);
            }
        }

        public void NewCode(object parameter)
        {

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            UiServices.SetBusyState();
            log.Debug("New " + ItemName + " button");
            EditItemModel<TransactionHeadListEntity>? ETVM = null;
            var TempTransaction = new TransactionHeadListEntity();
            TempTransaction.Head = new TransactionHeadEntity();
            TempTransaction.Head.TransactionType = TransactionType;
            TempTransaction.Head.TransactionStatus = TransactionStatus.Unpaid;
            TempTransaction.Head.Date = DateTime.Now;
            TempTransaction.Head.InvoiceDate = DateTime.Now;
            TempTransaction.Head.MarkForGST = true;
            log.Debug("Log 1");
            if (_isPaymentIn)
            {
                TempTransaction.Head.ReferenceTransactionType = TransactionType.Sale;
            }
            else
            {
                TempTransaction.Head.ReferenceTransactionType = TransactionType.Purchase;
            }

            log.Debug("Log 2");

            if (IsGridMode(TempTransaction))
            {
                log.Debug("Log 2");
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ||
                        Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
                {

                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel editTransactionViewModel, out EditTransactionBaseViewModel editTransactionBaseViewModel);
                    editTransactionViewModel.InitializeAsync();
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
                else
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel editTransactionViewModel, out EditTransactionBaseViewModel editTransactionBaseViewModel);
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
                else if (CommonFunc.IsImperialScreen())
                {
                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel? editTransactionViewModel, out EditTransactionBaseViewModel? editTransactionBaseViewModel);
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
                log.Debug("Log 3");
            }
            else if (TempTransaction.Head.TransactionType == TransactionType.Payment)
            {
                GetPartyPaymentTransactionViewObject(out ETVM, TempTransaction, out EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel);
                GetReceiptNumberForPayment(editPartyPaymentTransactionViewModel);
            }
            else
            {
                GetExpenseViewObject(out ETVM, TempTransaction, out EditExpenseViewModel editExpenseViewModel);
            }

            ETVM.OnSave += new EditItemModel<TransactionHeadListEntity>.SaveDlg(ETVM_OnSave);
            ETVM.OnClose += new EditItemModel<TransactionHeadListEntity>.CloseDlg(ETVM_OnClose);
            log.Debug("Log 4");
            NewItemView(parameter, TempTransaction, ETVM);
            log.Debug("Log 5");

            stopWatch.Stop();
            log.Info("Total time to open a new Sale Window : " + (stopWatch.ElapsedMilliseconds / 1000).ToString() + " Second");

        }
        public PeopleType PeopleType { get; set; }
        public async Task NewCodeAsync(object parameter)
        {
            UiServices.SetBusyState();
            log.Debug("New " + ItemName + " button");
            EditItemModel<TransactionHeadListEntity> ETVM = null;
            var TempTransaction = new TransactionHeadListEntity();
            TempTransaction.Head = new TransactionHeadEntity();
            // Non-customer people always start an Expense, whatever this screen's type.
            TempTransaction.Head.TransactionType = PeopleType == PeopleType.Client ? TransactionType : TransactionType.Expense;
            TempTransaction.Head.TransactionStatus = TransactionStatus.Unpaid;
            TempTransaction.Head.Date = DateTime.Now;
            TempTransaction.Head.InvoiceDate = DateTime.Now;
            TempTransaction.Head.MarkForGST = true;
            // A new payment references Sale when the screen shows money in, and Purchase
            // otherwise.
            if (PeopleType == PeopleType.Client)
            {
                if (_isPaymentIn)
                {
                    TempTransaction.Head.ReferenceTransactionType = TransactionType.Sale;
                }
                else
                {
                    TempTransaction.Head.ReferenceTransactionType = TransactionType.Purchase;
                }
            }
            else
            {
                TempTransaction.Head.ReferenceTransactionType = TransactionType.Expense;
            }

            if (IsGridMode(TempTransaction))
            {
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ||
                    Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
                {
                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel editTransactionViewModel, out EditTransactionBaseViewModel editTransactionBaseViewModel);
                    // InitializeAsync is not awaited, so the receipt number may be read before
                    // initialization finishes.
                    editTransactionViewModel.InitializeAsync();
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
                else
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel editTransactionViewModel, out EditTransactionBaseViewModel editTransactionBaseViewModel);
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
                else if (CommonFunc.IsImperialScreen())
                {
                    GetTransactionViewModelObject(out ETVM, TempTransaction, out EditTransactionViewModel? editTransactionViewModel, out EditTransactionBaseViewModel? editTransactionBaseViewModel);
                    GetReceiptNumber(editTransactionViewModel, editTransactionBaseViewModel);
                }
            }
            else if (TempTransaction.Head.TransactionType == TransactionType.Payment)
            {
                GetPartyPaymentTransactionViewObject(out ETVM, TempTransaction, out EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel);
                GetReceiptNumberForPayment(editPartyPaymentTransactionViewModel);
            }
            else
            {
                GetExpenseViewObject(out ETVM, TempTransaction, out EditExpenseViewModel editExpenseViewModel);
            }

            ETVM.OnSave += new EditItemModel<TransactionHeadListEntity>.SaveDlg(ETVM_OnSave);
            ETVM.OnClose += new EditItemModel<TransactionHeadListEntity>.CloseDlg(ETVM_OnClose);
            NewItemView(parameter, TempTransaction, ETVM);
        }

        private void ETVM_OnClose()
        {
            if (OnClose != null)
                OnClose(_transactionType, _isPaymentIn);

        }

        private void GetReceiptNumberForPayment(EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            // The payment counter is kept in CommonFunc rather than the static field. When set,
            // the next number is derived from it and stored back.
            currentReceiptNumberForPayment = CommonFunc.GetCurrentReceiptNumberForPayment();
            if (currentReceiptNumberForPayment == null)
            {
                currentReceiptNumberForPayment = editPartyPaymentTransactionViewModel.ReceiptNumber;
                CommonFunc.SetCurrentReceiptNumberForPayment(currentReceiptNumberForPayment);
            }
            else
            {
                editPartyPaymentTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPayment(currentReceiptNumberForPayment, _isPaymentIn);
                CommonFunc.SetCurrentReceiptNumberForPayment(editPartyPaymentTransactionViewModel.ReceiptNumber);
            }
        }

        private void GetPartyPaymentTransactionViewObject(out EditItemModel<TransactionHeadListEntity>? ETVM, TransactionHeadListEntity Item, out EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            editPartyPaymentTransactionViewModel = ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
            editPartyPaymentTransactionViewModel.WindowHeight = 550m;
            ETVM = editPartyPaymentTransactionViewModel;
            PTVM = ETVM;
            ETVM.WindowState = WindowState.Normal;
        }

        private void GetExpenseViewObject(out EditItemModel<TransactionHeadListEntity>? ETVM, TransactionHeadListEntity Item, out EditExpenseViewModel editExpenseViewModel)
        {
            editExpenseViewModel = ActivatorUtilities.CreateInstance<EditExpenseViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
            ETVM = editExpenseViewModel;
            PTVM = ETVM;
            ETVM.WindowState = WindowState.Normal;
        }

        private void GetReceiptNumber(EditTransactionViewModel? editTransactionViewModel, EditTransactionBaseViewModel? editTransactionBaseViewModel)
        {
            // Only Purchase, Sale, Quotation and Expense get a sequenced receipt number. Other
            // types keep the editor's default.
            if (_transactionType == TransactionType.Purchase)
            {
                if (editTransactionViewModel != null)
                {
                    GetReceiptNumberForPurchase(editTransactionViewModel);
                }
                else
                {
                    GetReceiptNumberForPurchaseForOther(editTransactionBaseViewModel);
                }
            }
            else
            if (_transactionType == TransactionType.Sale || _transactionType == TransactionType.Quotation)
            {
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ||
                    Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
                {
                    GetReceiptnumberForSale(editTransactionViewModel);
                }
                else
                {
                    GetReceiptnumberForMandiSale(editTransactionBaseViewModel);
                }
            }
            else if (_transactionType == TransactionType.Expense)
            {
                GetReceiptNumberForExpense(editTransactionViewModel);
            }

        }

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
            if (currentReceiptNumberForExpense == null)
            {
                currentReceiptNumberForExpense = editTransactionViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType.Expense, currentReceiptNumberForExpense);
                currentReceiptNumberForExpense = editTransactionViewModel.ReceiptNumber;
            }
        }
        private void GetReceiptNumberForPurchase(EditTransactionViewModel editTransactionViewModel)
        {
            if (currentReceiptNumberForPurchase == null)
            {
                currentReceiptNumberForPurchase = editTransactionViewModel.ReceiptNumber;
            }
            else
            {
                editTransactionViewModel.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPurchase(currentReceiptNumberForPurchase);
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



        private void GetTransactionViewModelObject(out EditItemModel<TransactionHeadListEntity>? ETVM, TransactionHeadListEntity Item, out EditTransactionViewModel editTransactionViewModel, out EditTransactionBaseViewModel editTransactionBaseViewModel)
        {
            editTransactionViewModel = null;
            editTransactionBaseViewModel = null;
            // Medical stores and the default case share the plain editor. Mandi gets its own
            // editor. The dynamic screen fills both out values with one object.
            if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType))
            {
                editTransactionViewModel = GetEditTransactionObject(Item);
                ETVM = editTransactionViewModel;
            }
            else if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                editTransactionBaseViewModel = GetEditTransactionMandiObject(Item);
                ETVM = editTransactionBaseViewModel;
            }
            else if (CommonFunc.IsImperialScreen())
            {
                var tmp = GetEditTransactionDynamicObject(Item);
                editTransactionViewModel = tmp;
                editTransactionBaseViewModel = tmp;
                ETVM = editTransactionBaseViewModel;
            }
            else
            {
                editTransactionViewModel = GetEditTransactionObject(Item);
                ETVM = editTransactionViewModel;
            }
        }

        private EditTransactionViewModel GetEditTransactionObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }

        private EditTransactionMandiViewModel GetEditTransactionMandiObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionMandiViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }
        private EditTransactionViewModel GetEditTransactionDynamicObject(TransactionHeadListEntity Item)
        {
            return ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, Item, true, ItemName, TransactionType);
        }


        private void ETVM_OnSave(TransactionHeadListEntity Item)
        {
            if (Item != null)
            {
                NotificationProvider.Info("Transaction added", string.Format("Invoice Number: {0}\nDate: {1}\nAmount: {2}", Item.Head.ReceiptNumber, Item.Head.Date.ToString("d"), Item.Head.TotalPrice.ToString("#.##")));

                if (List != null)
                {

                    foreach (TransactionHeadListEntity Item1 in List)
                    {
                        if (Item.Head.Id == Item1.Head.Id)
                            SelectedItem = Item1;
                    }
                }
            }

            if (OnSave != null)
                OnSave(_transactionType, _isPaymentIn);
        }

        private void NewItemView(object parameter, TransactionHeadListEntity Item, EditItemModel<TransactionHeadListEntity> ETVM)
        {
            try
            {
                log.Debug("Log 4a");
                ETVM.WindowState = WindowState.Maximized;
                // Payment windows, recorded in PTVM, open at normal size. All other editors open
                // maximized.
                if (ETVM == PTVM)
                {
                    ETVM.WindowState = WindowState.Normal;
                }
                log.Debug("Log 41");
                Views.EditItemWindow EIV = new Views.EditItemWindow() { DataContext = ETVM };
                var MVM = CommonAldavel.GetWindowByViewModel<MainWindowViewModel>(Application.Current?.Windows[0].DataContext as MainWindowViewModel);
                EIV.Owner = MVM;
                // Closing the window resets the shared receipt counters and refreshes the list.
                EIV.Closed += EIV_Closed;
                EIV.Show();
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }


        }

        private void EIV_Closed(object sender, EventArgs e)
        {
            currentReceiptNumberForSale = null;
            currentReceiptNumberForPurchase = null;
            currentReceiptNumberForPayment = null;
            currentReceiptNumberForExpense = null;
            if (OnClose != null)
            {
                OnClose(_transactionType, _isPaymentIn);
            }
            else
            {
                // When no one listens to OnClose, only these types refresh the list themselves.
                if (_transactionType == TransactionType.DebitNote ||
                        _transactionType == TransactionType.CreditNote ||
                        _transactionType == TransactionType.Expense ||
                        _transactionType == TransactionType.Quotation ||
                        _transactionType == TransactionType.PurchaseOrder ||
                        _transactionType == TransactionType.PurchaseReturn ||
                        _transactionType == TransactionType.DeliveryChallan ||
                        _transactionType == TransactionType.BillOfMaterial ||
                        _transactionType == TransactionType.WorkOrderEntry
                    )
                {
                    RefreshList("");
                }
            }
        }

        protected override void RefreshList(object parameter)
        {
            List<TransactionHeadListEntity> list = null;
            try
            {
                if (parameter != null)
                {
                    if (parameter is TransactionsViewModel)
                    {
                        TransactionsViewModel transViewModel = (TransactionsViewModel)parameter;
                        if (transViewModel != null)
                        {
                            _transactionType = transViewModel.TransactionType;
                        }
                    }
                }

                if (parameter != null && parameter is bool)
                {
                    // A bool parameter means the in/out toggle, which exists only for payments.
                    _transactionType = TransactionType.Payment; // only payment type has in/out
                }
                else
                if ((parameter != null && parameter != "") && parameter is Enum)
                {
                    _transactionType = (TransactionType)parameter;
                }

                log.Debug("Refresh " + ItemName + " list");
                log.Debug("Refresh " + ItemName + " list");
                Service = this;
                Filter = GetSortData();

                // Flipping Reset signals the paging control to reload pages.
                Reset = !Reset;
               
                // Payments are loaded here only when a parameter is given. Other types load
                // through GetRecordsBy.
                if (TransactionType == TransactionType.Payment && parameter != null)
                {
                    if ((Filter as SortData).ColumnName == "Date")
                    {
                        list = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);
                        FilterPaymentOut(parameter, list);
                    }
                    else if ((Filter as SortData).ColumnName == "ReceiptNumber")
                    {
                        _manageTransactions.ListHead<string>(_startingIndex, _numberOfRecords, Filter, TransactionType).FireAndForget(result =>
                        {
                            // This assignment happens in a callback, so the list is filtered here
                            // once it arrives.
                            list = result;
                            FilterPaymentOut(parameter, list);
                        },
                           ex =>
                           {
                               NotificationProvider.Error(Common.CommonInfo.Caption, "Error: " + ex.Message);
                           });

                    }
                    CaluclateSum(Filter);
                }
                
                // A refresh drops the print selection.
                _transactionHeadListEntities.Clear();
                VisibileItemsSalePurchaseOnly = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(RefreshList), ex);
            }
        }

        private void FilterPaymentOut(object parameter, List<TransactionHeadListEntity> list)
        {
            if (TransactionType == TransactionType.Payment)
            {
                var _paymentIn = _isPaymentIn;
                if (parameter is bool)
                {
                    // A bool parameter overrides the stored in/out direction and becomes the new
                    // direction.
                    _paymentIn = Convert.ToBoolean(parameter);
                }
                if (_paymentIn)
                {
                    _isPaymentIn = true;
                    // Payment in means payments against sales. Payment out means payments against
                    // purchases.
                    List = list.Where(x => x.Head.ReferenceTransactionType is TransactionType.Sale).ToList();
                }
                else
                {
                    _isPaymentIn = false;
                    List = list.Where(x => x.Head.ReferenceTransactionType is TransactionType.Purchase).ToList();
                }
                TableName = GetTableName(TransactionType);
            }
        }

        string _selTransactionStatus;
        public string SelTransactionStatus
        {
            get
            {
                return _selTransactionStatus;
            }
            set
            {
                SetProperty(ref _selTransactionStatus, value);
                // Each status change reloads the list.
                RefreshList(null);
            }
        }

        Visibility _visibileItemsSalePurchaseOnly;
        public Visibility VisibileItemsSalePurchaseOnly
        {
            get
            {
                return _visibileItemsSalePurchaseOnly;
            }
            set
            {
                SetProperty(ref _visibileItemsSalePurchaseOnly, value);
            }
        }

        private bool _isFocusNewRow;
        public bool IsFocusNewRow
        {
            get
            {
                return _isFocusNewRow;
            }
            set
            {
                SetProperty(ref _isFocusNewRow, value);
            }
        }

        protected override void FilterItems(object parameter)
        {
            try
            {

                string searchText = parameter != null ? parameter.ToString() : null;
                _searchText = searchText;
                Filter = GetSortData();
                RefreshUserControlList();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(FilterItems), ex);
            }
        }

        private SortData GetSortData()
        {
            // Always sorts descending. An unset column falls back to Date.
            return new SortData(string.IsNullOrEmpty(_sortColumnName) ? "Date" : _sortColumnName, ListSortDirection.Descending, _searchText)
            {
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                FromDate = _fromDate,
                ToDate = _toDate,
                TransactionType = _transactionType,
                TransactionStatus = _selTransactionStatus != null ? (TransactionStatus)System.Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_")) : TransactionStatus.All
            };
        }

        private SortData GetSortDataForDebitNoteCreditNote()
        {
            // Has no type or status, so it spans every type in the date range, for the debit and
            // credit note lookup.
            return new SortData(string.IsNullOrEmpty(_sortColumnName) ? "Date" : _sortColumnName, ListSortDirection.Descending, _searchText)
            {
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                FromDate = _fromDate,
                ToDate = _toDate,
            };
        }

        /// <summary>
        /// Page size until the paging control supplies its own.
        /// </summary>
        int _numberOfRecords = 20;

        public async Task<int> GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                // Errors count as zero rows.
                return await _manageTransactions.ListHeadCountAsync(sortData, _transactionType);
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(GetTotalCount), ex);
                return 0;
            }
        }

        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            List<TransactionHeadListEntity> list = null;
            try
            {
                var sortData1 = (SortData)sortData;
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                _oldTransactionType = TransactionType;
                _oldSortData = (SortData)sortData;
                if (IsShowPrintButton())
                {
                    // The print button is never shown for Mandi stores.
                    if (Common.CommonInfo.StoreType != CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                    {
                        ShowItemsPrintButton = true;
                    }
                }
                else
                {
                    ShowItemsPrintButton = false;
                }
                var sw = System.Diagnostics.Stopwatch.StartNew();
                sw.Start();

                // Only "Date" and "ReceiptNumber" load data. Any other column leaves the list
                // unchanged.
                if ((sortData as SortData).ColumnName == "Date")
                {
                    sortData1.IsDateEnable = _isDateEnable;
                    _manageTransactions.ListHead<DateTime>(startingIndex, numberOfRecords, sortData1, TransactionType).FireAndForget(result =>
                    {
                        list = result;
                        CaluclateSum(sortData);
                        if (_transactionType == TransactionType.Payment)
                        {
                            FilterPaymentOut(_isPaymentIn, list);
                        }
                        else
                        {
                            if (_isEWayBill)
                            {
                                List = list.Where(z => !string.IsNullOrEmpty(z.Head.EWayBillNumber)).ToList();
                            }
                            else
                            {
                                List = list;
                            }

                        }
                    },
                    ex =>
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Error: " + ex.Message);
                    });
                }
                else if ((sortData as SortData).ColumnName == "ReceiptNumber")
                {
                    _manageTransactions.ListHead<string>(startingIndex, numberOfRecords, sortData, TransactionType).FireAndForget(result =>
                    {
                        list = result;
                        CaluclateSum(sortData);
                        if (_transactionType == TransactionType.Payment)
                        {
                            FilterPaymentOut(_isPaymentIn, list);
                        }
                        else
                        {
                            List = _isEWayBill ? list.Where(z => !string.IsNullOrEmpty(z.Head.EWayBillNumber)).ToList() : list;
                        }
                    },
                     ex =>
                     {
                         NotificationProvider.Error(Common.CommonInfo.Caption, "Error: " + ex.Message);
                     });
                }
                sw.Stop();
                log.Info("Time taken in refresh " + sw.ElapsedMilliseconds);
                // Returns an empty collection. Rows arrive later by setting List in the callback.
                return new List<object>();
            }
            catch (Exception ex)
            {
                log.Error(nameof(TransactionsViewModel) + "-" + nameof(GetRecordsBy), ex);
                return new List<object>();
            }
        }

        SortData _oldSortData;
        TransactionType _oldTransactionType;

        public override void OpenSetting(object obj)
        {
            var sampleViewModel = new SettingTransactionViewModel(_commonFuncDI, null, true, "Setting", _transactionType) { WindowState = WindowState.Maximized };
            Red_Inventory_Management.Views.EditItemWindow setting = new Red_Inventory_Management.Views.EditItemWindow() { DataContext = sampleViewModel };
            setting.Show();

        }

        protected override void RefreshPage(object parameter)
        {
            RefreshList("");
        }

        private bool IsShowPrintButton()
        {
            return TransactionType == TransactionType.Sale
                || TransactionType == TransactionType.Purchase
                || TransactionType == TransactionType.Quotation
                || TransactionType == TransactionType.PurchaseOrder
                || TransactionType == TransactionType.SaleOrder
                || TransactionType == TransactionType.DeliveryChallan
                || TransactionType == TransactionType.BillOfMaterial
                || TransactionType == TransactionType.WorkOrderEntry
                || TransactionType == TransactionType.DebitNote
                || TransactionType == TransactionType.CreditNote;
        }


        private void CaluclateSum(object sortData)
        {
            List<TransactionHeadListEntity> list = null;
            if ((sortData as SortData).ColumnName == "Date")
            {
                // Totals cover every matching row, not just the current page.
                _manageTransactions.ListHead<DateTime>(0, Int32.MaxValue, sortData, TransactionType).FireAndForget(result =>
                {
                    list = result;
                    if (list != null)
                    {
                        if (TransactionType == TransactionType.Payment)
                        {
                            if (_isPaymentIn)
                            {
                                Sum = list.Where(x => x.Head.ReferenceTransactionType is TransactionType.Sale).Select(x => x.Head.TotalPrice).Sum();
                            }
                            else
                            {
                                Sum = list.Where(x => x.Head.ReferenceTransactionType is TransactionType.Purchase).Select(x => x.Head.TotalPrice).Sum();
                            }
                        }
                        else
                        {
                            Sum = list.Select(x => x.Head.TotalPrice).Sum();
                            GSTAmount = list.Select(x => x.Head.GST ).Sum();
                            // Basic amount is total minus GST: 1180 with 180 GST gives 1000.
                            BasicAmount = _sum - _gstAmount;
                        }
                    }
                },
                ex =>
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, ex.Message);
                });
            }
            else if ((sortData as SortData).ColumnName == "ReceiptNumber")
            {
                _manageTransactions.ListHead<string>(0, Int32.MaxValue, sortData, TransactionType).FireAndForget(result =>
                {
                    list = result;
                    if (list != null)
                    {
                        // Receipt-number sorting does not split payments by in/out, so both
                        // directions are summed.
                        Sum = list.Select(x => x.Head.TotalPrice).Sum();
                        GSTAmount = list.Select(x => x.Head.GST).Sum();
                        BasicAmount = _sum - _gstAmount;
                    }
                },
                ex =>
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, ex.Message);
                });

            }
        }

    }
}
